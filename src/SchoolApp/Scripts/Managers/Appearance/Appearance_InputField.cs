/*
 * Applies a light or dark ColorBlock to the TMP_InputField on this object when ChangeColor is
 * called, chosen by the static AppearanceManager.selectedAppearanceMode.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static AccountManager;

[RequireComponent(typeof(TMP_InputField))]
[DisallowMultipleComponent]
public class Appearance_InputField : MonoBehaviour
{
    /// <summary>
    /// Unlike the button sets, normal is fully opaque black and alpha falls to 0.6 when highlighted
    /// and 0.4 when pressed. The selected color is a fixed (0, 0.7294118, 1) instead of black.
    /// </summary>
    [Header("LightMode")]
    public ColorBlock lightMode = new ColorBlock()
    {
        normalColor = new Color(0f, 0f, 0f, 1f),
        highlightedColor = new Color(0f, 0f, 0f, 0.6f),
        pressedColor = new Color(0f, 0f, 0f, 0.4f),
        selectedColor = new Color(0f, 0.7294118f, 1f, 1f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        colorMultiplier = 1f,
        fadeDuration = 0.1f,
    };

    /// <summary>
    /// The white variant uses the same alpha steps. Its selectedColor equals the light set's, so a
    /// focused field looks the same in both modes.
    /// </summary>
    [Header("DarkMode")]
    public ColorBlock darkMode = new ColorBlock()
    {
        normalColor = new Color(1f, 1f, 1f, 1f),
        highlightedColor = new Color(1f, 1f, 1f, 0.6f),
        pressedColor = new Color(1f, 1f, 1f, 0.4f),
        selectedColor = new Color(0f, 0.7294118f, 1f, 1f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        colorMultiplier = 1f,
        fadeDuration = 0.1f,
    };


    #region -
    public void ChangeColor()
    {
        TMP_InputField inputField = gameObject.GetComponent<TMP_InputField>();

        if (inputField == null) return;

        // obenmode falls back to lightMode and discordmode to darkMode. Any other value leaves the
        // colors as they are.
        switch (AppearanceManager.selectedAppearanceMode)
        {
            
            case AccountManager.AppearanceMode.lightmode:
                inputField.colors = lightMode;
                break;
            case AccountManager.AppearanceMode.darkmode:
                inputField.colors = darkMode;
                break;
            case AccountManager.AppearanceMode.obenmode:
                inputField.colors = lightMode;
                break;
            case AccountManager.AppearanceMode.discordmode:
                inputField.colors = darkMode;
                break;
        }
    }
    #endregion
}
