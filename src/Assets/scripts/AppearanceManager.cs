/*
 * Keeps the chosen appearance mode in a static field and recolors every Appearance_ component when
 * the mode changes; SetColor and SetSprite pick the light or dark variant from that mode.
 */
using UnityEngine;

public class AppearanceManager : MonoBehaviour
{
    public static AccountManager.AppearanceMode selectedAppearanceMode = AccountManager.AppearanceMode.lightmode;

    public static void SetAppearance(AccountManager.AppearanceMode mode)
    {
        // Stored before recoloring, so any SetColor or SetSprite call made during ChangeColor
        // already gets the new mode.
        selectedAppearanceMode = mode;

        // FindObjectsOfTypeAll also returns inactive objects, so hidden screens are recolored as
        // well.
        foreach (Appearance_Text obj in Resources.FindObjectsOfTypeAll<Appearance_Text>()) obj.ChangeColor();
        foreach (Appearance_Toggle obj in Resources.FindObjectsOfTypeAll<Appearance_Toggle>()) obj.ChangeColor();
        foreach (Appearance_Button obj in Resources.FindObjectsOfTypeAll<Appearance_Button>()) obj.ChangeColor();
        foreach (Appearance_Dropdown obj in Resources.FindObjectsOfTypeAll<Appearance_Dropdown>()) obj.ChangeColor();
        foreach (Appearance_Image obj in Resources.FindObjectsOfTypeAll<Appearance_Image>()) obj.ChangeColor();
        foreach (Appearance_InputField obj in Resources.FindObjectsOfTypeAll<Appearance_InputField>()) obj.ChangeColor();
        foreach (Appearance_Scrollbar obj in Resources.FindObjectsOfTypeAll<Appearance_Scrollbar>()) obj.ChangeColor();
        foreach (Appearance_Slider obj in Resources.FindObjectsOfTypeAll<Appearance_Slider>()) obj.ChangeColor();
    }

    static bool IsLight()
    {
        // lightmode and obenmode use the light variants; darkmode and discordmode use the dark
        // ones.
        return selectedAppearanceMode == AccountManager.AppearanceMode.lightmode || selectedAppearanceMode == AccountManager.AppearanceMode.obenmode;
    }

    public static Color SetColor(Color light, Color dark)
    {
        return IsLight() ? light : dark;
    }

    public static Sprite SetSprite(Sprite light, Sprite dark)
    {
        return IsLight() ? light : dark;
    }
}
