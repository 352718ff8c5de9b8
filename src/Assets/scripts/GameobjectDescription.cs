/*
 * Shows a localized tooltip on hover by spawning MainManager's descriptionScreen prefab under the
 * first Canvas found. The spawned label's handler receives this object as parent and destroys the
 * label once the pointer leaves it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

[DisallowMultipleComponent]
public class GameobjectDescription : MonoBehaviour, IPointerEnterHandler
{
    public string txtDeutsch;
    public string txtEnglisch;

    private GameObject label;
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (label != null) return;
        bool left = eventData.position.x < Screen.width / 2;
        bool bottom = eventData.position.y < Screen.height / 2;
        label = Instantiate(FindObjectOfType<MainManager>().descriptionScreen, eventData.position, Quaternion.identity, FindObjectOfType<Canvas>().transform);
        RectTransform rt = label.GetComponent<RectTransform>();
        // The pivot corner faces away from the screen centre, so the label grows inward: a pointer
        // at x=100 on a 1920-wide screen gets pivot x 0 and the label extends to the right.
        rt.pivot = new Vector2(left ? 0 : 1, bottom ? 0 : 1);
        rt.position = new Vector3(eventData.position.x, eventData.position.y, 0);
        label.GetComponentInChildren<TextMeshProUGUI>().text = LanguageManager.SetText(txtDeutsch, txtEnglisch);
        label.GetComponent<GameobjectDescriptionDestroyHandler>().parent = this.gameObject;
    }
}
