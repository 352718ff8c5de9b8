using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

public class LoadingHandler
{
    public static GameObject loadingScreen;

    public static void ShowScreen(bool active = true)
    {
        loadingScreen.SetActive(active);

        if (active)
            KillLoadingScreen();
    }

    static async Task KillLoadingScreen() {
        await Task.Delay(10000);
        ShowScreen(false);
    }
}
