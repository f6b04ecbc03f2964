/*
 * Shows health as an image fill and plays the damage trigger whenever the fill goes down.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreViewHealthController : MonoBehaviour
{
    public float refillDelay;

    public Image topImage;
    public Animator damage;

    void Start()
    {

    }

    public void setHealth(float percentage)
	{
		StopAllCoroutines();

		if (topImage.fillAmount > percentage)
		{
			damage.SetTrigger("damage");
		}

		topImage.fillAmount = percentage;

		// At exactly 0, with a refillDelay of 0 or more, the bar refills to full after that many
		// real-time seconds. A negative delay turns this off, and any later setHealth call cancels
		// a pending refill.
		if (refillDelay >= 0.0f && percentage == 0)
		{
			StartCoroutine(UniGOFunc.delayCoroutineRealtime(delegate
			{
				topImage.fillAmount = 1.0f;
			}, refillDelay));
		}
	}
}
