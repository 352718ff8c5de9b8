/*
 * When the scene starts, this downloads a text from the project website, turns its short custom
 * tags into TextMeshPro rich-text tags, and shows the result in the credits label. It also fills a
 * version placeholder in other labels. The remaining public methods are parameterless or
 * single-string handlers, suited to UI buttons, that open fixed links, the website or Discord
 * entries defined in QuaroLia.
 */
using System.Net.Http;
using TMPro;
using UnityEngine;
using System.Diagnostics;

public class CreditsManager : MonoBehaviour
{
    public TextMeshProUGUI txt_credits;
    public TextMeshProUGUI[] txt_Credits_Replacements;
    private async void Start()
    {
        var response = await WebManager.GetString($"{QuaroLia.websiteUrl}assets/texts/privacypolicy.txt");

        // A failed request ends the method here only when its exception carries data; otherwise
        // the code goes on to read response.value.
        if (!response.response.status.requestSuccess)
        {
            if (response.response.requestException?.data != null)
                return;
        }

        // For example, "<title>Credits</title>" becomes
        // "<b><smallcaps><size=50>Credits</b></smallcaps></size>". The "<sub:>" tags also set
        // bold, a tighter character spacing of -2 and size 28.
        var output = response.value.Replace("<sm>", "<smallcaps>").Replace("</sm>", "</smallcaps>")
            .Replace("<uc>", "<uppercase>").Replace("</uc>", "</uppercase>")
            .Replace("<title>", "<b><smallcaps><size=50>").Replace("</title>", "</b></smallcaps></size>")
            .Replace("<sub:>", "<b><cspace=-2><size=28>").Replace("</sub:>", "</b></cspace></size>");

        txt_credits.text = output;

        foreach (TextMeshProUGUI txt in txt_Credits_Replacements)
        {
            // With Application.version "1.2", "{version}" becomes "v1.2". Once replaced, the
            // placeholder is gone, so running this again leaves the label unchanged.
            txt.text = txt.text.Replace("{version}", "v"+Application.version);
        }
    }

    public void OpenCreditsUnity()
    {
        Process.Start("https://unity.com/");
    }
    public void OpenCreditsBlender()
    {
        Process.Start("https://www.blender.org/");
    }

    public void OpenCreditsCanva()
    {
        Process.Start("https://www.canva.com");
    }

    public void OpenCreditsDiscord() {
        Process.Start("https://discord.com/");
    }
    public void OpenCreditsWebsite() {
        Process.Start(QuaroLia.websiteUrl);
    }

    public void OpenLink(string url) {
        Process.Start(url);
    }

    public void ContactDeveloper(string name) {
        // The name must exactly match a username in DiscordMinisterium.developers. An unknown name
        // yields null, and OpenDeveloper then throws when it reads dev.id.
        QuaroLia.DiscordMinisterium.OpenDeveloper(QuaroLia.DiscordMinisterium.GetDeveloper(name));
    }

    public void ContactDiscordMinisterium() {
        QuaroLia.DiscordMinisterium.OpenDiscordMinisterium();
    }

    public void JoinQuaroLia() {
        QuaroLia.OpenInvitation();
    }
}
