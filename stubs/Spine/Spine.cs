// Stand-in for the Spine runtime (Spine and Spine.Unity; the real package is not on this machine): skeleton
// components whose animation state records which animation each track is set to. Nothing is drawn or animated.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    /// <summary>The animation each track plays; an empty animation clears the track's name.</summary>
    [Serializable]
    public class AnimationState
    {
        // Animation names by track index (a list, so that a cloned skeleton gets its own copy).
        readonly List<string> tracks = new List<string>();

        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = animationName;
        }

        public void SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            if (trackIndex < tracks.Count) tracks[trackIndex] = null;
        }

        internal string Current(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }
    }
}

namespace Spine.Unity
{
    /// <summary>A skeleton in the world.</summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        public Spine.AnimationState state = new Spine.AnimationState();

        /// <summary>The name of the animation on track 0 (null when none).</summary>
        public string AnimationName { get { return state.Current(0); } }
    }

    /// <summary>A skeleton on a UI canvas.</summary>
    public class SkeletonGraphic : MonoBehaviour
    {
        public Spine.AnimationState AnimationState = new Spine.AnimationState();
    }
}
