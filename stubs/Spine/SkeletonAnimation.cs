// Stand-in for spine-unity's SkeletonDataAsset, SkeletonAnimation and SkeletonGraphic (Spine.Unity): components that hold a skeleton and advance its AnimationState each frame; they draw nothing.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    // Stand-in data: animation name -> duration in seconds, slot names, and the duration of unlisted names.
    public class SkeletonDataAsset : ScriptableObject
    {
        public Dictionary<string, float> animationDurations = new Dictionary<string, float>();
        public List<string> slotNames = new List<string>();
        public float defaultDuration = 1f;

        /// <summary>
        /// A new SkeletonData is built on each call and quiet is ignored, unlike spine-unity, which
        /// reads the exported data once and reuses it.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet) => new SkeletonData(animationDurations, slotNames, defaultDuration);
    }

    // Builds the skeleton and state once per component (a clone copying the fields gets its own).
    internal static class SkeletonBuilder
    {
        internal static void Ensure(object owner, SkeletonDataAsset asset, ref Skeleton skeleton, ref AnimationState state,
            string startingAnimation, bool loop)
        {
            if (state != null && state.owner == owner) return;
            var data = asset != null ? asset.GetSkeletonData(true) : new SkeletonData(null, null, 1f);
            skeleton = new Skeleton(data);
            state = new AnimationState(data) { owner = owner };
            if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, loop);
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string AnimationName;
        public bool loop;
        public float timeScale = 1f;

        private Skeleton _skeleton;
        private AnimationState _state;

        public Skeleton Skeleton
        {
            get { Initialize(); return _skeleton; }
        }

        public AnimationState AnimationState
        {
            get { Initialize(); return _state; }
        }

        private void Initialize() => SkeletonBuilder.Ensure(this, skeletonDataAsset, ref _skeleton, ref _state, AnimationName, loop);

        public virtual void Awake() => Initialize();

        public virtual void Update() => Update(Time.deltaTime);

        public virtual void Update(float deltaTime) => AnimationState.Update(deltaTime * timeScale);

        public virtual void ClearState() => AnimationState.ClearTracks();
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool unscaledTime;

        private Skeleton _skeleton;
        private AnimationState _state;

        public Skeleton Skeleton
        {
            get { Initialize(); return _skeleton; }
        }

        public AnimationState AnimationState
        {
            get { Initialize(); return _state; }
        }

        private void Initialize() => SkeletonBuilder.Ensure(this, skeletonDataAsset, ref _skeleton, ref _state, startingAnimation, startingLoop);

        public virtual void Update() => Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);

        public virtual void Update(float deltaTime) => AnimationState.Update(deltaTime * timeScale);
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SpineAnimation : System.Attribute
    {
        /// <summary>
        /// Both arguments are dropped here, unlike spine-unity, which keeps them for its inspector
        /// drop-down.
        /// </summary>
        public SpineAnimation(string startsWith = "", string dataField = "") { }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SpineSlot : System.Attribute
    {
        public SpineSlot(string startsWith = "", string dataField = "") { }
    }
}
