/*
 * Plays the Spine animation that follows a Liquid down the grid. Each time the liquid reaches a
 * grid index or spills, the view checks the cell below, moves there and picks a clip. It plays a
 * flow sound whose pitch rises with depth. The length of the chosen animation is written back to
 * the Liquid as BlockTravelDuration, which sets the pace of its travel. _prevState and _depth
 * carry over between steps, and a spill resets both.
 */
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Game.Models.Liquids;
using Assets.Scripts.Game.Views.Blocks;
using Assets.Scripts.Helpers.Audio;
using Spine;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.Liquids
{
    [RequireComponent(typeof(Liquid))]
    public class LiquidView : MonoBehaviour
    {
        /// <summary>
        /// Each step deeper raises the flow pitch by 0.5: depth 0 plays at pitch 1 and depth 2 at
        /// pitch 2.
        /// </summary>
        private const float PitchStep = 0.5f;
        public AnimationSpeedPair IdleAnimation;
        public AnimationSpeedPair CreateCubeAnimation;
        public AnimationSpeedPair SpillCreateCubeAnimation;
        public AnimationSpeedPair OverCubeAnimation;
        public AnimationSpeedPair SpillOverCubeAnimation;
        public AnimationSpeedPair CubeToFillingAnimation;
        public AnimationSpeedPair CubeToOverCubeAnimation;

        private SkeletonAnimation _skeletonAnimation;
        private LevelManager _levelManager;
        private AudioManager _audioManager;
        private Liquid _liquid;
        private State _prevState;
        private int _depth;

        [Inject]
        public void Initialize(LevelManager levelManager, AudioManager audioManager)
        {
            _liquid = GetComponent<Liquid>();
            _levelManager = levelManager;
            _audioManager = audioManager;
            _skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();

            _liquid.OnSpill += pos =>
            {
                // Resetting _prevState to Idle makes a spill never pick a transition clip. _depth
                // is zeroed after the refresh, so the spill's own flow sound uses the depth
                // reached before it.
                _skeletonAnimation.ClearState();
                _prevState = State.Idle;
                RefreshAnimation(pos, true);
                _depth = 0;
                _audioManager.Play(AudioClipType.LiquidCrash, true);
            };

            _liquid.GridIndexReached += pos => RefreshAnimation(pos);
        }

        private void RefreshAnimation(Vector2Int pos, bool spill = false)
        {
            // The animation always describes the cell directly below the index just reached.
            pos += Vector2Int.down;

            // Below the target row the skeleton is cleared and the method returns early. No sound
            // plays and BlockTravelDuration keeps its last value.
            if (pos.y < _liquid.TargetY)
            {
                _skeletonAnimation.ClearState();
                return;
            }
            
            _audioManager.Play(AudioClipType.LiquidFlow, true, 1 + PitchStep * _depth);

            var state = DetermineState(pos);
            AnimationSpeedPair anim;
            switch (state)
            {
                case State.OverCube:
                    // Spill variants take precedence. Otherwise coming from a Filling step picks
                    // the transition clip and any other previous state picks the plain one.
                    anim = spill ? SpillOverCubeAnimation :
                        _prevState == State.Filling ? CubeToOverCubeAnimation : OverCubeAnimation;
                    break;
                case State.Filling:
                    anim = spill ? SpillCreateCubeAnimation :
                        _prevState == State.Filling ? CubeToFillingAnimation : CreateCubeAnimation;
                    break;
                default:
                    anim = IdleAnimation;
                    break;
            }

            transform.position = _levelManager.Grid.GetIndexLocation(pos);
            // A one-clip chain: for example, a 1.2 s animation at speed 2 gives a travel duration
            // of 0.6 s.
            _liquid.BlockTravelDuration = ChainAnimations(anim);
            _prevState = state;
            _depth++;
        }

        private float ChainAnimations(params AnimationSpeedPair[] anims)
        {
            var totalDuration = 0f;
            for (var i = 0; i < anims.Length; i++)
            {
                var anim = anims[i];
                // The first clip replaces whatever is on track 0. Later clips are queued with no
                // extra delay, so the summed durations match the playback length.
                var trackEntry = i == 0
                    ? _skeletonAnimation.AnimationState.SetAnimation(0, anim.Name, false)
                    : _skeletonAnimation.AnimationState.AddAnimation(0, anim.Name, false, 0);
                trackEntry.TimeScale = anim.Speed;
                // Animation duration is divided by the speed because TimeScale speeds up playback:
                // speed 2 halves the time.
                totalDuration += trackEntry.Animation.Duration / anim.Speed;
            }

            return totalDuration;
        }

        private State DetermineState(Vector2Int index)
        {
            // Negative rows are treated as idle without indexing the grid. A null cell is idle, an
            // enabled block is OverCube and a disabled block is Filling.
            if (index.y < 0)
                return State.Idle;
            var block = _levelManager.Grid[index];
            if (block != null)
            {
                return block.Enabled ? State.OverCube : State.Filling;
            }

            return State.Idle;
        }

        [System.Serializable]
        public class AnimationSpeedPair
        {
            [SpineAnimation] public string Name;
            public float Speed = 1f;
        }

        private enum State
        {
            Idle,
            OverCube,
            Filling,
        }
    }
}
