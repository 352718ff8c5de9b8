/*
 * Sets the attached TextMeshProUGUI text to the German or English string for the given language,
 * turning each literal "/n" into a real line break.
 */
using UnityEngine;
using TMPro;

[DisallowMultipleComponent]
[RequireComponent(typeof(TextMeshProUGUI))]
public class Language : MonoBehaviour
{

    public string deutsch;
    public string englisch;

    public void SetLanguage(AccountManager.Languages lan)
    {
        if (lan == AccountManager.Languages.deutsch) gameObject.GetComponent<TextMeshProUGUI>().text = deutsch.Replace("/n", "\n");
        else if (lan == AccountManager.Languages.english) gameObject.GetComponent<TextMeshProUGUI>().text = englisch.Replace("/n", "\n");
    }
}
