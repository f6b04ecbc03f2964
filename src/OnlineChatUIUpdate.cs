/*
 * Replaces this placeholder object with a copy of either the left-handed or the right-handed chat
 * layout, chosen from the handedness preference.
 */
using UnityEngine;

public class OnlineChatUIUpdate : MonoBehaviour
{

    public Transform LeftHandChat;
    public Transform RightHandChat;

    // Use this for initialization
    void Awake()
    {
        Transform original = GamePref.isLeftHand() ? LeftHandChat : RightHandChat;

        Transform result;

        if (original.GetComponent<RectTransform>() != null)
        {
            // Cloning through the RectTransform keeps the UI layout. With worldPositionStays set
            // to false, the copied local values apply under the new parent.
            result = Instantiate(original.GetComponent<RectTransform>(), transform.parent, false);
        }
        else
        {
            result = Instantiate(original, transform.parent, false);
        }

        // Copying position, scale, name and sibling index puts the clone exactly where the
        // placeholder was in the hierarchy and in draw order.
        result.transform.localPosition = transform.localPosition;
        result.transform.localScale = transform.localScale;
        result.gameObject.name = transform.gameObject.name;

        result.SetSiblingIndex(transform.GetSiblingIndex());

        // The placeholder removes itself once the clone is in place.
        Destroy(this.gameObject);
    }
}
