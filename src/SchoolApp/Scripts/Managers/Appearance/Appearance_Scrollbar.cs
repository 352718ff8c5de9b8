/*
 * Gives the Scrollbar on this object the light or dark ColorBlock chosen by the static
 * AppearanceManager.selectedAppearanceMode whenever ChangeColor is invoked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Scrollbar))]
[DisallowMultipleComponent]
public class Appearance_Scrollbar : MonoBehaviour
{
    /// <summary>
    /// Black tints: 0.2 alpha at rest and when selected, 0.4 when highlighted and 0.6 when pressed,
    /// so dragging the handle darkens it.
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
    /// The same alpha steps in white for the dark modes. The disabled gray and the 0.1 s fade are
    /// unchanged.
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
        Scrollbar scrollbar = gameObject.GetComponent<Scrollbar>();

        if (scrollbar == null) return;

        // Two of the four modes reuse the other sets: obenmode takes lightMode and discordmode
        // takes darkMode. Unlisted values keep the current colors.
        switch (AppearanceManager.selectedAppearanceMode)
        {
      
            case AccountManager.AppearanceMode.lightmode:
                scrollbar.colors = lightMode;
                break;
            case AccountManager.AppearanceMode.darkmode:
                scrollbar.colors = darkMode;
                break;
            case AccountManager.AppearanceMode.obenmode:
                scrollbar.colors = lightMode;
                break;
            case AccountManager.AppearanceMode.discordmode:
                scrollbar.colors = darkMode;
                break;
        }
    }
    #endregion
}
