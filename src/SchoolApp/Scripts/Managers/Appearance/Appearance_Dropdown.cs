/*
 * Recolors the TMP_Dropdown on this object when ChangeColor is called. It picks one of two
 * inspector-editable ColorBlocks from the static AppearanceManager.selectedAppearanceMode.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static AccountManager;

[RequireComponent(typeof(TMP_Dropdown))]
[DisallowMultipleComponent]
public class Appearance_Dropdown : MonoBehaviour
{
    /// <summary>
    /// Default light set: black tints whose alpha rises from 0.2 to 0.4 to 0.6 from normal to
    /// highlighted to pressed, so hovering and pressing darken the control.
    /// </summary>
    [Header("LightMode")]
    public ColorBlock lightMode = new ColorBlock()
    {
        normalColor = new Color(0f, 0f, 0f, 0.2f),
        highlightedColor = new Color(0f, 0f, 0f, 0.4f),
        pressedColor = new Color(0f, 0f, 0f, 0.6f),
        selectedColor = new Color(0f, 0f, 0f, 0.2f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        colorMultiplier = 1f,
        fadeDuration = 0.1f,
    };

    /// <summary>
    /// The dark counterpart uses white tints at the same alphas. The disabled gray and the fade
    /// timing are identical to the light set.
    /// </summary>
    [Header("DarkMode")]
    public ColorBlock darkMode = new ColorBlock()
    {
        normalColor = new Color(1f, 1f, 1f, 0.2f),
        highlightedColor = new Color(1f, 1f, 1f, 0.4f),
        pressedColor = new Color(1f, 1f, 1f, 0.6f),
        selectedColor = new Color(1f, 1f, 1f, 0.2f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        colorMultiplier = 1f,
        fadeDuration = 0.1f,
    };


    #region -
    public void ChangeColor()
    {
        TMP_Dropdown dropdown = gameObject.GetComponent<TMP_Dropdown>();

        if (dropdown == null) return;

        // lightmode and obenmode share lightMode, and darkmode and discordmode share darkMode. An
        // unlisted mode leaves the current colors untouched.
        switch (AppearanceManager.selectedAppearanceMode)
        {
            case AccountManager.AppearanceMode.lightmode:
                dropdown.colors = lightMode;
                break;
            case AccountManager.AppearanceMode.darkmode:
                dropdown.colors = darkMode;
                break;
            case AccountManager.AppearanceMode.obenmode:
                dropdown.colors = lightMode;
                break;
            case AccountManager.AppearanceMode.discordmode:
                dropdown.colors = darkMode;
                break;
        }
    }
    #endregion
}
