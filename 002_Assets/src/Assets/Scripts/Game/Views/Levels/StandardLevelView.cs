/*
 * Turns LevelManager events into level feedback: sounds when a block toggles, particles, banner
 * text and explosion sounds when rows clear, and an idle animation every three seconds. Zenject's
 * Initialize must run before Start, because Start's handlers use the collections and services set
 * up there. The rows-cleared handler fills two collections, one of pending timer subscriptions and
 * one of live row particles. The level-initialized handler empties both, cancelling delayed
 * effects and sending particles back to the pool. A per-text timestamp table sets how often each
 * banner text may appear again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Game.Views.Blocks;
using Assets.Scripts.Game.Views.Blocks.Particles;
using Assets.Scripts.Helpers.Audio;
using Assets.Scripts.Helpers.Pool;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Helpers.Utility;
using Spine.Unity;
using UniRx;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.Levels
{
    public class StandardLevelView : LevelView
    {
        public SkeletonAnimation RowWipeTextAnimator;

        public string[] RowWipeTextAnimations;

        private GameObject _rowParticlePrefab;

        private Camera _camera;
        private AudioManager _audioManager;
        private IPoolManager _poolManager;

        /// <summary>
        /// Holds the delayed timers from the rows-cleared handler so that a level re-initialization
        /// can cancel them before they fire.
        /// </summary>
        private ICollection<IDisposable> _splatterDisposables;
        /// <summary>
        /// Row particles spawned from the pool and not yet recycled, either by their finished
        /// animation or by a level re-initialization.
        /// </summary>
        private ICollection<RowSpineParticlePlayer> _spawnedParticles;
        /// <summary>
        /// Maps a banner text index to the Time.unscaledTime it was last scheduled, for the
        /// per-text cooldown.
        /// </summary>
        private IDictionary<int, float> _lastShownTextTime;


        [Inject]
        public void Initialize(AudioManager audioManager, IPoolManager poolManager)
        {
            _audioManager = audioManager;
            _poolManager = poolManager;

            _splatterDisposables = new LinkedList<IDisposable>();
            _spawnedParticles = new LinkedList<RowSpineParticlePlayer>();

            _camera = Camera.main;

            _lastShownTextTime = new Dictionary<int, float>();
        }

        private void Start()
        {
            _rowParticlePrefab = Resources.Load<GameObject>("Game/RowParticle");

            LevelManager.OnBlockToggleAttempted += (block, success) =>
            {
                if (success)
                {
                    // Random.Range with ints excludes the upper bound, so an appear sound picks
                    // one of the five enum values starting at BlockAppear1. Disappearing always
                    // uses the same clip.
                    _audioManager.Play(block.Enabled
                        ? AudioClipType.BlockAppear1 + UnityEngine.Random.Range(0, 5)
                        : AudioClipType.BlockDisappear, 1f);
                }
            };
            LevelManager.OnRowsCleared += clearInfo =>
            {
                // Average, Min and Max throw on an empty sequence, so this handler expects at
                // least one cleared row.
                var average = clearInfo.Rows.Average(r => r.Y);
                var step = LevelManager.Grid.SizePerElement;
                var total = clearInfo.Rows.Count;
                // Integer division gives one particle per two rows: 1 row gives 0, 5 rows give 2.
                var amount = total / 2;
                var startY = LevelManager.Grid
                    .GetIndexLocation(new Vector2Int(0, clearInfo.Rows.Min(info => info.Y)), true).y;
                var endY = LevelManager.Grid
                    .GetIndexLocation(new Vector2Int(0, clearInfo.Rows.Max(info => info.Y)), true).y;

                for (var i = 0; i < amount; i++)
                {
                    // Spaces the particles evenly between the lowest and highest cleared row,
                    // leaving out both ends. For example, startY 0, endY 3 and amount 2 give y = 1
                    // and y = 2.
                    var y = startY + (i + 1) * ((endY - startY) / (amount + 1));
                    var rowSpineParticlePlayer = SpawnRowSpineParticle(y, Vector2.up * 0.28f);
                    var scale = rowSpineParticlePlayer.transform.localScale;
                    // Mirrors every second particle horizontally so neighbouring splatters
                    // alternate direction.
                    scale.x = Mathf.Abs(scale.x) * (i % 2 == 0 ? 1 : -1);
                    rowSpineParticlePlayer.transform.localScale = scale;
                    // Each splatter starts after a random delay of 0.25 to 0.35 s. Its
                    // subscription is kept so a level reset can cancel it.
                    _splatterDisposables.Add(Observable.Timer(TimeSpan.FromSeconds(0.25f + UnityEngine.Random.Range(0f, 0.1f))).Subscribe(l =>
                    {
                        rowSpineParticlePlayer.PlayRowDestructionAnimation(() =>
                        {
                            // Once the destruction animation finishes, the particle stops being
                            // tracked before it returns to the pool, so a later reset won't
                            // recycle it twice.
                            _spawnedParticles.Remove(rowSpineParticlePlayer);
                            _poolManager.Recycle(rowSpineParticlePlayer.gameObject);
                        });
                    }));
                }

                // Banner text is placed at the centre of the main camera's view, raised by half a
                // world unit.
                var textPos = (Vector2) _camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f)) + Vector2.up * 0.5f;
                var textNo = -1;

                var isAllClear = true;
                // The board counts as all clear only if every row is complete (being cleared) or
                // empty and no hard block still has durability left; the loops stop at the first
                // failure.
                for (var y = 0; y < LevelManager.Grid.Dimensions.y && isAllClear; y++)
                {
                    if (LevelManager.Grid.RowIsIncomplete(y) && Enumerable.Range(0, LevelManager.Grid.Dimensions.x).Any(x => LevelManager.Grid[x, y].Enabled))
                    {
                        isAllClear = false;
                    }
                    else
                    {
                        for (var x = 0; x < LevelManager.Grid.Dimensions.x && isAllClear; x++)
                        {
                            var block = LevelManager.Grid[x, y];
                            // Unity's bool conversion skips empty cells, along with destroyed
                            // block objects.
                            if (!block) continue;
                            var hardBlockExtension = block.BlockExtension as HardBlockExtension;
                            if (hardBlockExtension == null) continue;
                            if (hardBlockExtension.Durability.Value > 0)
                            {
                                isAllClear = false;
                            }
                        }
                    }
                }
                
                //Show all clear
                if (isAllClear)
                {
                    // All clear outranks the row count. Otherwise 3 rows give text 0, 4 give 1, 5
                    // to 6 give 2 and 7 or more give 3. Fewer than 3 rows show nothing.
                    textNo = 4;
                }
                else if (total > 6)
                {
                    textNo = 3;
                }
                else if (total > 4)
                {
                    textNo = 2;
                }
                else if (total == 4)
                {
                    textNo = 1;
                }
                else if (total == 3)
                {
                    textNo = 0;
                }

                if (textNo >= 0)
                {
                    // A text is scheduled only if it has never been shown, or if more than its
                    // GetTextFrequency seconds of unscaled time have passed since then.
                    if (!_lastShownTextTime.ContainsKey(textNo) ||
                        Time.unscaledTime - _lastShownTextTime[textNo] > GetTextFrequency(textNo))
                    {
                        // The time is recorded when the text is scheduled, not when it plays 0.25
                        // s later.
                        _lastShownTextTime[textNo] = Time.unscaledTime;
                        _splatterDisposables.Add(Observable.Timer(TimeSpan.FromSeconds(0.25f)).Subscribe(l =>
                        {
                            // RowWipeTextAnimations is indexed by textNo, so it needs at least
                            // five entries.
                            PlayTextAnimation(textPos, RowWipeTextAnimations[textNo]);
                        }));
                    }
                }

                //Play Sound based of all blocks destoryed
                if (total <= 2)
                {
                    // Explosion sound buckets are 1–2, 3–4, 5–6 and 7 or more rows.
                    _audioManager.Play(AudioClipType.RowExplode12, true);
                }
                else if (total <= 4)
                {
                    _audioManager.Play(AudioClipType.RowExplode34, true);
                }
                else if (total <= 6)
                {
                    _audioManager.Play(AudioClipType.RowExplode46, true);
                }
                else
                {
                    _audioManager.Play(AudioClipType.RowExplode7Plus, true);
                }
            };

            LevelManager.OnLevelInitilized += () =>
            {
                // Cancels pending splatter and text timers so that no delayed effect from the
                // previous level fires after the reset.
                _splatterDisposables.DisposeAndClear();
                foreach (var rowSpineParticlePlayer in _spawnedParticles)
                {
                    _poolManager.Recycle(rowSpineParticlePlayer.gameObject);
                }
                _spawnedParticles.Clear();
            };

            // Every three seconds a random enabled Basis block plays its idle animation. AddTo
            // ends the interval when this GameObject is destroyed.
            Observable.Interval(TimeSpan.FromSeconds(3)).Subscribe(l =>
            {
                var enabledBlocks = BlockViewData.BlockViews.Where(block => block.Block.Enabled && block.Block.Type == BlockType.Basis).ToList();

                if (enabledBlocks.Count > 0)
                {
                    enabledBlocks.RandomElement().PlayIdle();
                }
            }).AddTo(gameObject);
        }

        /// <summary>
        /// Takes a particle from the pool and tracks it for cleanup. Only the local y is replaced
        /// before the offset is added, so x and z keep the pooled values. The particle is left
        /// inactive until its delayed timer calls PlayRowDestructionAnimation.
        /// </summary>
        private RowSpineParticlePlayer SpawnRowSpineParticle(float y, Vector2 offset)
        {
            var rowSpineParticlePlayer = _poolManager.Spawn(_rowParticlePrefab)
                .GetComponent<RowSpineParticlePlayer>();
            _spawnedParticles.Add(rowSpineParticlePlayer);
            var pos = rowSpineParticlePlayer.transform.localPosition;
            pos.y = y;
            rowSpineParticlePlayer.transform.localPosition = pos + (Vector3)offset;
            rowSpineParticlePlayer.gameObject.SetActive(false);
            return rowSpineParticlePlayer;
        }

        /// <summary>
        /// Plays a one-shot text on track 0. It does nothing if no animator is assigned.
        /// </summary>
        private void PlayTextAnimation(Vector2 pos, string anim)
        {
            if (!RowWipeTextAnimator)
            {
                return;
            }
            
            RowWipeTextAnimator.transform.position = pos;
            RowWipeTextAnimator.gameObject.SetActive(true);
            var entry = RowWipeTextAnimator.AnimationState.SetAnimation(0, anim, false);
            entry.Complete += e =>
            {
                // The animator is hidden only if the finished entry is still the current one, so
                // an older text's completion cannot hide a newer text that replaced it.
                if (RowWipeTextAnimator.AnimationState.GetCurrent(0) == e)
                {
                    RowWipeTextAnimator.gameObject.SetActive(false);
                }
            };
        }

        /// <summary>
        /// Returns the cooldown in seconds for a text index, matching the textNo values chosen
        /// above. Unknown indices fall back to 60 seconds.
        /// </summary>
        private float GetTextFrequency(int i)
        {
            switch (i)
            {
                case 0:
                    return GameRules.TextsFrequencySuper;
                case 1:
                    return GameRules.TextsFrequencyPerfect;
                case 2:
                    return GameRules.TextsFrequencyAmazing;
                case 3:
                    return GameRules.TextsFrequencyFantastic;
                case 4:
                    return GameRules.TextsFrequencyAwesome;
                default:
                    return 60f;
            }
        }
    }
}
