/*
 * Copies the Toggle's on/off state into the Animator's "Tab" bool whenever the toggle changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabSelectHandler : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Toggle>().onValueChanged.AddListener((bool sel) => { OnTabPressed(sel); });
    }
    
    public void OnTabPressed(bool sel)
    {
        GetComponent<Animator>().SetBool("Tab", sel);
    }
}
