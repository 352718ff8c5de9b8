/*
 * Sets the tint of the Image on this object to one of four inspector colors, one per appearance
 * mode, whenever ChangeColor is called.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[DisallowMultipleComponent]
public class Appearance_Image : MonoBehaviour
{
    public Color lightMode = Color.black;
    public Color darkMode = Color.white;

    public Color obenMode = Color.black;
    public Color discordMode = Color.white;
    

    #region -
    public void ChangeColor()
    {
        Image ima = gameObject.GetComponent<Image>();

        // Unlike the ColorBlock variants, each of the four modes has its own color here. The
        // defaults are black for lightmode and obenmode and white for darkmode and discordmode.
        switch (AppearanceManager.selectedAppearanceMode)
        {
            
            case AccountManager.AppearanceMode.lightmode:
                ima.color = lightMode;
                break;
            case AccountManager.AppearanceMode.darkmode:
                ima.color = darkMode;
                break;
            case AccountManager.AppearanceMode.obenmode:
                ima.color = obenMode;
                break;
            case AccountManager.AppearanceMode.discordmode:
                ima.color = discordMode;
                break;
        }
    }
    #endregion
}
