/*
 * Recolours the TextMeshProUGUI on this object to match the static
 * AppearanceManager.selectedAppearanceMode whenever ChangeColor is called, mapping each of the
 * four modes to one Inspector colour field.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(TextMeshProUGUI))]
public class Appearance_Text : MonoBehaviour
{
    public Color lightMode = Color.black;
    public Color darkMode = Color.white;
    public Color obenMode = Color.black;
    public Color discordMode = Color.white;
    public void ChangeColor()
    {
        TextMeshProUGUI txt = this.gameObject.GetComponent<TextMeshProUGUI>();
        // A missing component leaves the text untouched, and so does any mode outside the four
        // handled below.
        if (txt == null) return;
        if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.lightmode) txt.color = lightMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.darkmode) txt.color = darkMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.obenmode) txt.color = obenMode;
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.discordmode) txt.color = discordMode;
    }
}
