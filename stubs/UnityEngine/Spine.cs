// Stand-in for the Spine runtime (Spine and Spine.Unity): the skeleton art is not here, so every animation
// is a blank placeholder of a fixed length.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string name;
        public float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }
    }

    public class SkeletonData
    {
        /// <summary>Length in seconds of each placeholder animation.</summary>
        public const float PlaceholderDuration = 1f;

        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        public Animation FindAnimation(string animationName)
        {
            // Any name gives an animation, made on first use and then reused, where the Spine
            // runtime returns null for a name the skeleton lacks.
            if (!animations.TryGetValue(animationName, out Animation animation))
                animations[animationName] = animation = new Animation(animationName, PlaceholderDuration);
            return animation;
        }
    }

    public class Skeleton
    {
        public SkeletonData data = new SkeletonData();
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
    }

    public class AnimationState
    {
        readonly Skeleton skeleton;

        public AnimationState(Skeleton skeleton) => this.skeleton = skeleton;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
            => new TrackEntry { Animation = skeleton.data.FindAnimation(animationName), Loop = loop };
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        Skeleton skeleton;
        AnimationState animationState;

        public Skeleton Skeleton => skeleton ??= new Skeleton();

        public AnimationState AnimationState => animationState ??= new AnimationState(Skeleton);
    }
}
