/*
 * Shows the local and paired player names and runs a start gate, onStartCompleted, that fires once
 * for whichever trigger comes first: startGame, fullyHide, OnDisable, or one of five real-time
 * fallbacks. Firing sets the event to null, so every later trigger does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StartMatchController : MonoBehaviour
{
    public static float sceneInitializeStandardTime = 1f;
    public static float startMatchCountStandardTime = 3;

    public Text text;

    Animator _anim;
    Animator anim {
        get {
            if (_anim == null) {
                _anim = GetComponent<Animator>();
            }
            return _anim;
        }
    }

    public UnityEvent onStartCompleted = new UnityEvent();

    void Start()
    {
        text.text = FOnUsername.getUsername() + " <size=42>vs</size> " + OnlineLoadingCommunicate.pairedInformation.name;

        // Each delay is captured per iteration as a fresh local, giving fallbacks at 4, 5, 6, 7
        // and 8 s of real time.
        for (int i = 0; i < 5; i++) {
            int delayTime = 4 + i;
            StartCoroutine(UniGOFunc.delayCoroutineRealtime(()=>{
                if (onStartCompleted == null) {
                    return;
                }
                onStartCompleted.Invoke();
                onStartCompleted = null;
            }, delayTime));
        }

        VibrateButtonController.Vibrate();
    }

    /// <summary>
    /// Must be called before the gate fires, because AddListener on the nulled event throws.
    /// Activating the object runs Start the first time, which schedules the fallbacks.
    /// </summary>
    public void startCount(System.Action onCountCompleted) {
        onStartCompleted.AddListener(()=>{
            if (onStartCompleted == null) {
                return;
            }
            onCountCompleted();
            onCountCompleted = null;
        });
        gameObject.SetActive(true);
    }

    public void startGame()
    {
        if (onStartCompleted == null) {
            return;
        }
        onStartCompleted.Invoke();
        onStartCompleted = null;
    }

    public void fullyHide() {
        if (onStartCompleted != null) {
            onStartCompleted.Invoke();
            onStartCompleted = null;
        }

        gameObject.SetActive(false);
    }

    private void OnDisable() {
        if (onStartCompleted == null) {
            return;
        }
        onStartCompleted.Invoke();
        onStartCompleted = null;
    }
}
