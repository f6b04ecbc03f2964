/*
 * Loops a Spine idle animation. After a random wait between SkillDelayTime.x and SkillDelayTime.y
 * seconds, it plays the skill animation once, goes back to idle, and repeats for as long as the
 * object is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class OnlineCharacterSpineAvatarController : MonoBehaviour
{
    public SkeletonGraphic SkeletonGraphic;
    public float SkillTime = 0;
    public Vector2 SkillDelayTime = new Vector2(2, 7);
    public string IdleKey = "iddle";
    public string SkillKey = "skill";

    void Start()
    {
        SkeletonGraphic.AnimationState.SetAnimation(0, IdleKey, true);
        StartCoroutine(PlaySkill(Random.Range(SkillDelayTime.x, SkillDelayTime.y)));
    }

    IEnumerator PlaySkill(float delay)
    {
        yield return new WaitForSeconds(delay);

        SkeletonGraphic.AnimationState.SetAnimation(0, SkillKey, false);

        // A SkillTime of 0 or less means the wait is the skill clip's own length. Any positive
        // value replaces that length.
        yield return new WaitForSeconds(SkillTime <= 0 ? SkeletonGraphic.Skeleton.data.FindAnimation(SkillKey).duration : SkillTime);

        SkeletonGraphic.AnimationState.SetAnimation(0, IdleKey, true);

        // Each cycle starts a new coroutine with a new random delay, so the gap between skills
        // changes every time.
        StartCoroutine(PlaySkill(Random.Range(SkillDelayTime.x, SkillDelayTime.y)));
    }
}
