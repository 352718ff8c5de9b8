/*
 * Switches the ColorBlock of the Slider on this object between light and dark sets when
 * ChangeColor runs, according to the static AppearanceManager.selectedAppearanceMode.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
[DisallowMultipleComponent]
public class Appearance_Slider : MonoBehaviour
{

    /// <summary>
    /// Opaque black at rest and when selected, fading to 0.6 alpha when highlighted and 0.4 when
    /// pressed. This is the reverse of the button sets, where pressing adds opacity.
    /// </summary>
    [Header("LightMode")]
    public ColorBlock lightMode = new ColorBlock()
    {
        normalColor = new Color(0f, 0f, 0f, 1f),
        highlightedColor = new Color(0f, 0f, 0f, 0.6f),
        pressedColor = new Color(0f, 0f, 0f, 0.4f),
        selectedColor = new Color(0f, 0f, 0f, 1f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        colorMultiplier = 1f,
        fadeDuration = 0.1f,
    };

    /// <summary>
    /// The white version with the same alphas, used for the dark modes.
    /// </summary>
    [Header("DarkMode")]
    public ColorBlock darkMode = new ColorBlock()
    {
        normalColor = new Color(1f, 1f, 1f, 1f),
        highlightedColor = new Color(1f, 1f, 1f, 0.6f),
        pressedColor = new Color(1f, 1f, 1f, 0.4f),
        selectedColor = new Color(1f, 1f, 1f, 1f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        colorMultiplier = 1f,
        fadeDuration = 0.1f,
    };

    #region -
    public void ChangeColor()
    {
        Slider slider = gameObject.GetComponent<Slider>();

        if (slider == null) return;

        // lightmode and obenmode map to lightMode, and darkmode and discordmode map to darkMode.
        // Any other value leaves the slider unchanged.
        switch (AppearanceManager.selectedAppearanceMode)
        {
        
            case AccountManager.AppearanceMode.lightmode:
                slider.colors = lightMode;
                break;
            case AccountManager.AppearanceMode.darkmode:
                slider.colors = darkMode;
                break;
            case AccountManager.AppearanceMode.obenmode:
                slider.colors = lightMode;
                break;
            case AccountManager.AppearanceMode.discordmode:
                slider.colors = darkMode;
                break;
        }
    }
    #endregion
}
