/*
 * Plays one-shot status effects on a score view. The five effect templates are hidden on Awake,
 * and each trigger spawns an active copy of one template next to it.
 */
using UnityEngine;

public class ScoreViewEffectController : MonoBehaviour
{
    public Transform die;
    public Transform health;
    public Transform superdamage;
    public Transform shield;
    public Transform freeze;

    private void Awake()
	{
		die.gameObject.SetActive(false);
		health.gameObject.SetActive(false);
		superdamage.gameObject.SetActive(false);
		shield.gameObject.SetActive(false);
		freeze.gameObject.SetActive(false);
	}

    public void triggerDie()
	{
		triggerEffect(die);
	}

	public void triggerHealth()
	{
		triggerEffect(health);
	}

	public void triggerSuperdamage()
	{
		triggerEffect(superdamage);
	}

	public void triggerShield()
	{
		triggerEffect(shield);
	}

	public void triggerFreeze()
	{
		triggerEffect(freeze);
	}

	private void triggerEffect(Transform transform)
	{
		// Cloning under the same parent lets several copies of an effect play at once while the
		// hidden template stays reusable. The copies are not removed here.
		Transform copy = Instantiate(transform, transform.parent, false);
		copy.gameObject.SetActive(true);
	}
}
