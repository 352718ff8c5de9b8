/*
 * Shows a loading screen that hides itself after 10 seconds. The counter makes sure only the
 * newest show can time it out.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

public class LoadingHandler
{
    public static GameObject loadingScreen;
    static int shown;

    public static void ShowScreen(bool active = true)
    {
        loadingScreen.SetActive(active);

        if (active)
            KillLoadingScreen(++shown);
    }

    /// <summary>
    /// Shown at 0 s (shown=1) and again at 5 s (shown=2): the first timer sees 1≠2 and does
    /// nothing, and the second hides the screen at 15 s.
    /// </summary>
    static async Task KillLoadingScreen(int show) {
        await Task.Delay(10000);
        if (show == shown) ShowScreen(false);
    }
}
