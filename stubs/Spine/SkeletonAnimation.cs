// Stands in for Spine-Unity's SkeletonAnimation component and SkeletonDataAsset. Each frame the component advances its
// AnimationState by the frame time times timeScale; an animation's duration comes from the data asset's durations
// (a host may fill them in; an animation not listed lasts 0 seconds and so ends on the next frame).
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : Object
    {
        public readonly Dictionary<string, float> durations = new Dictionary<string, float>();
    }

    public class SkeletonAnimation : MonoBehaviour, ISkeletonAnimation, IAnimationStateComponent, ISkeletonComponent
    {
        public SkeletonDataAsset skeletonDataAsset;

        public float timeScale = 1f;

        public readonly Spine.AnimationState state = new Spine.AnimationState();

        public readonly Skeleton skeleton = new Skeleton();

        public event UpdateBonesDelegate UpdateLocal;

        public event UpdateBonesDelegate UpdateWorld;

        public event UpdateBonesDelegate UpdateComplete;

        public SkeletonAnimation()
        {
            state.durationOf = Duration;
        }

        public Spine.AnimationState AnimationState
        {
            get { return state; }
        }

        public Skeleton Skeleton
        {
            get { return skeleton; }
        }

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset; }
        }

        float Duration(string animationName)
        {
            float duration;
            if (skeletonDataAsset != null && animationName != null && skeletonDataAsset.durations.TryGetValue(animationName, out duration))
            {
                return duration;
            }
            return 0f;
        }

        void Update()
        {
            state.Update(Time.deltaTime * timeScale);
        }

        public void LateUpdate()
        {
            if (UpdateLocal != null)
            {
                UpdateLocal(this);
            }
            if (UpdateWorld != null)
            {
                UpdateWorld(this);
            }
            if (UpdateComplete != null)
            {
                UpdateComplete(this);
            }
        }
    }
}
