/*
 * Drives a pop-up prefab in two forms: a dialog window filled from PopUpData with up to two action
 * buttons, and an information banner filled from InformationData that plays an "exit" animation
 * and destroys itself. The Type field records which form was shown and decides whether a pointer
 * press dismisses it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System.Threading.Tasks;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class PopUp : MonoBehaviour, IPointerDownHandler
{

    public enum Type {window, information};
    /// <summary>
    /// Extra button that mirrors a dialog action: it gets the left action, which the right action
    /// replaces whenever the right button is shown.
    /// </summary>
    public Button trigger;

    public TextMeshProUGUI txt_infoTitle;
    public TextMeshProUGUI txt_infoMessage;

    public TextMeshProUGUI txt_exceptionMessage;

    public Button bt_actionRight;
    public TextMeshProUGUI txt_buttonRight;
    public Button bt_actionLeft;
    public TextMeshProUGUI txt_buttonLeft;

    public Image frame;

    public Type type;


    public void DisplayWindow(PopUpData data)
    {
        type = Type.window;
        txt_infoTitle.text = data.title;
        txt_infoMessage.text = data.description.Replace("/n","\n");
        txt_exceptionMessage.text = data.details;
        frame.color = data.color;

        // Clearing first stops listeners from an earlier DisplayWindow call on the same instance
        // from also firing.
        bt_actionLeft.onClick.RemoveAllListeners();
        bt_actionRight.onClick.RemoveAllListeners();

        bt_actionLeft.gameObject.SetActive(data.showLeft);
        bt_actionRight.gameObject.SetActive(data.showRight);

        if(data.showLeft)
        {
            bt_actionLeft.onClick.AddListener(data.actionLeft);
            trigger.onClick.AddListener(data.actionLeft);
            txt_buttonLeft.text = data.txtLeft;
        }
        


        if (data.showRight)
        {
            // Clearing trigger here means that, when both buttons show, trigger runs the right
            // action (or the close) and not the left one.
            trigger.onClick.RemoveAllListeners();
            // With rightIsDefault the right button ignores actionRight and simply destroys the
            // pop-up.
            bt_actionRight.onClick.AddListener(data.rightIsDefault ? new UnityAction(() => { CloseScreen(); }) : data.actionRight);
            trigger.onClick.AddListener(data.rightIsDefault ? new UnityAction(() => { CloseScreen(); }) : data.actionRight);
            txt_buttonRight.text = data.txtRight;

        }
    }
    private void CloseScreen()
    {
        Destroy(gameObject);
    }

    public void DisplayInformation(InformationData data)
    {
        type = Type.information;
        txt_infoTitle.text = data.title;
        txt_infoMessage.text = data.message;
        if (!data.stay) DestroyInformation(data.destroy);
    }
    public async Task DestroyInformation(int time)
    {
        // Seconds are converted to milliseconds, so the default of 7 waits 7000 ms.
        await Task.Delay(time*1000);
        // A Unity object destroyed during the wait compares equal to null, so the exit step is
        // skipped.
        if (this == null) return;
        this.GetComponent<Animator>().SetTrigger("exit");
        Destroy(this.gameObject, 2);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press on an information banner dismisses it at once, while windows ignore presses.
        if (type == Type.information) DestroyInformation(0);
    }
}

public class PopUpData
{
    public string title = "";
    public string description = "";
    public string details = "";
    public struct Type{
        public static Color red = new Color(255, 0, 0);
        public static Color blue = new Color(0f, 186f / 255f, 1f);
        public static Color yellow = new Color(1f, 50f / 255f, 0f);
        public static Color green = new Color(0f, 212f / 255f, 0f);
        public static Color black = new Color(0, 0, 0);
    }

    public UnityAction actionRight;

    public string txtRight = "Ok";

    public bool showRight;

    public UnityAction actionLeft;
    public string txtLeft = "";

    public bool showLeft;

    public bool rightIsDefault;

    public Color color = Type.black;

    /// <summary>
    /// Simple message dialog with only an "Ok" right button that closes the pop-up.
    /// </summary>
    public PopUpData(string title, string description, Color color, string details = "")
    {
        this.title = title;
        this.description = description;
        this.details = details;
        showLeft = false;
        showRight = true;
        rightIsDefault = true;
        txtRight = "Ok";
        this.color = color;
    }

    /// <summary>
    /// The left button appears only when actionLeft is non-null. The right button closes the pop-up
    /// unless actionRight is given, and its label falls back to "Ok".
    /// </summary>
    public PopUpData(string title, string description, Color color, string btLeft, UnityAction actionLeft, bool showRight = true, string btRight = null, UnityAction actionRight = null)
    {
        this.title = title;
        this.description = description;
        this.color = color;
        showLeft = actionLeft != null;
        if(showLeft)
        {
            this.txtLeft =  btLeft;
            this.actionLeft = actionLeft;
        }
        this.showRight = showRight;
        if (showRight)
        {
            this.rightIsDefault = actionRight == null;
            this.txtRight = btRight == null ? "Ok" : btRight;
            this.actionRight = actionRight;
        }
    }

}

public class InformationData
{
    public string title = string.Empty;
    public string message = string.Empty;
    /// <summary>
    /// Seconds before an information banner leaves on its own; this is used only when stay is
    /// false.
    /// </summary>
    public int destroy = 7;
    public bool stay = true;

    public InformationData(string _title, string _message, bool _stay = true, int _destroy = 7)
    {
        title = _title;
        message = _message;
        destroy = _destroy;
        stay = _stay;
    }
}
