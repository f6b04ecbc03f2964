/*
 * Name entry popup. startPopup shows it and binds a single handler, so OK passes the typed name to
 * the caller's callback and then hides the popup, but only once the name is not blank. At startup
 * the field is filled with the stored username and given focus.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineSelectNameController : MonoBehaviour {

    public static bool forceRename = false;
    public InputField inputField;
    [System.Serializable] public class InputEvent : UnityEngine.Events.UnityEvent<string> { }
    public InputEvent onOKButton = new InputEvent ();

    // Use this for initialization
    void Start () {
        forceRename = false;
        inputField.text = FOnUsername.getUsername ();
        inputField.Select ();
        inputField.ActivateInputField ();
    }
	
	public void OK(){
        if (inputField.text.Trim ().Length == 0)
            return;
        onOKButton.Invoke (inputField.text);
    }

    public void startPopup (System.Action<string> onCompleted){
        show ();
        // Clearing first stops handlers from earlier startPopup calls from firing on a later OK.
        onOKButton.RemoveAllListeners ();
        onOKButton.AddListener ( (str) => {
            onCompleted.Invoke (str);
            hide ();
        });
    }

    public void show(){
        gameObject.SetActive (true);
    }

    public void hide(){
        gameObject.SetActive (false);
    }

}
