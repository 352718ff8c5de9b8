/*
 * Applies one of two ColorBlock presets to this object's Toggle, chosen by
 * AppearanceManager.selectedAppearanceMode, and tints a child Image named "Checkmark" with that
 * preset's normal colour. Light and "oben" modes share the light preset, and dark and discord
 * modes share the dark one.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(Toggle))]
public class Appearance_Toggle : MonoBehaviour
{
   /// <summary>
   /// Light preset: opaque black at rest and when selected, with alpha dropping to 0.6 on hover and
   /// 0.4 on press; disabled is half-transparent grey.
   /// </summary>
   [Header("LightMode")]
    public ColorBlock lightMode = new ColorBlock()
    {
        normalColor = new Color(0f, 0f, 0f, 1f),
        highlightedColor = new Color(0f, 0f, 0f, 0.6f),
        pressedColor = new Color(0f, 0f, 0f, 0.4f),
        selectedColor = new Color(0f, 0f, 0f, 1f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),

        colorMultiplier = 1,
        fadeDuration = 0.1f,
    };
    /// <summary>
    /// Same alpha steps as the light preset, but on white.
    /// </summary>
    [Header("DarkMode")]
    public ColorBlock darkMode = new ColorBlock()
    {
        normalColor = new Color(1f, 1f, 1f, 1),
        highlightedColor = new Color(1f, 1f, 1f, 0.6f),
        pressedColor = new Color(1f, 1f, 1f, 0.4f),
        selectedColor = new Color(1f, 1f, 1f, 1f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),

        colorMultiplier = 1,
        fadeDuration = 0.1f,
    };
    public void ChangeColor()
    {
        Toggle toggle = this.gameObject.GetComponent<Toggle>();
        Image checkMark = null;

        // Searches all descendant Images by name; if several are named "Checkmark", the last one
        // found wins.
        foreach (Image i in toggle.GetComponentsInChildren<Image>())
        {
            if (i.name == "Checkmark")
            {
                checkMark = i;
            }
        }
        
        if (toggle == null) return;
        if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.lightmode)
        {
            toggle.colors = lightMode;
            // Without a checkmark the Toggle colours are still applied, and only the checkmark
            // tint is skipped.
            if (checkMark == null) return;
            checkMark.color = lightMode.normalColor;
        }
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.darkmode)
        {
            toggle.colors = darkMode;
            if (checkMark == null) return;
            checkMark.color = darkMode.normalColor;
        }
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.obenmode)
        {
            toggle.colors = lightMode;
            if (checkMark == null) return;
            checkMark.color = lightMode.normalColor;
        }
        else if (AppearanceManager.selectedAppearanceMode == AccountManager.AppearanceMode.discordmode)
        {
            toggle.colors = darkMode;
            if (checkMark == null) return;
            checkMark.color = darkMode.normalColor;
        }
    }
}
