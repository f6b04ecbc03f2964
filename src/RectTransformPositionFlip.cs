/*
 * Mirrors UI elements horizontally: flipPosition moves each listed RectTransform to the opposite
 * side of its parent, and each FlipScaleTransforms entry has its x scale negated. Running the flip
 * twice restores the original layout. Awake does nothing, so flipAllRectTransforms must be invoked
 * by other code or an event.
 */
using UnityEngine;

//For Left Hand,
//Flip the rectTransform position to opposite side
public class RectTransformPositionFlip : MonoBehaviour
{
    public RectTransform[] rectTransforms;
    public Transform[] FlipScaleTransforms;

    void Awake()
    {
    }

    public void flipAllRectTransforms() {
        if (rectTransforms != null)
        {
            foreach (var item in rectTransforms)
            {
                flipPosition(item);
            }
        }
        if (FlipScaleTransforms != null)
        {
            foreach (Transform item in FlipScaleTransforms)
            {
                item.localScale = new Vector3(-item.localScale.x, item.localScale.y, item.localScale.z);
            }
        }
    }

    /// <summary>
    /// Anchors and pivot are mirrored across x (pivot 0.25 becomes 0.75). Width and height are then
    /// re-applied, because changing anchors can alter the size. Finally anchored x is negated, e.g.
    /// 40 becomes -40, or local x is negated when the parent has no RectTransform.
    /// </summary>
    public void flipPosition(RectTransform rectTransform)
    {
        var anchorMin = rectTransform.anchorMin;
        var anchorMax = rectTransform.anchorMax;
        var pivot = rectTransform.pivot;
        var anchoredPos = rectTransform.anchoredPosition;
        var sizeDelta = rectTransform.rect.size;

        rectTransform.anchorMin = new Vector2(1.0f - anchorMin.x, anchorMin.y);
        rectTransform.anchorMax = new Vector2(1.0f - anchorMax.x, anchorMax.y);
        rectTransform.pivot = new Vector2(1.0f - pivot.x, pivot.y);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeDelta.x);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sizeDelta.y);

        RectTransform parent = rectTransform.parent.GetComponent<RectTransform>();

        if (parent != null)
        {
            rectTransform.anchoredPosition = new Vector2(-anchoredPos.x, anchoredPos.y);
        }
        else
        {
            rectTransform.localPosition = new Vector3(-rectTransform.localPosition.x, rectTransform.localPosition.y, rectTransform.localPosition.z);
        }
    }
}
