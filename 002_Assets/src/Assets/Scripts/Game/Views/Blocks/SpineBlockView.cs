/*
 * Drives a block's Spine skeleton, colour, particles and durability text from the Block model's
 * events. Awake builds a priority list of override animations (hard, unstable, liquid container).
 * Each condition reads the live Block, and while any condition holds, the normal appear, drop and
 * idle animations give way. Enabling plays an appear animation whose direction comes from the
 * previous block in the containing sequence. Disabling plays a random pop. Destroyed picks a wipe
 * animation, sorting offset, flip and rotation from the block's column and its row's place among
 * the cleared rows. Type and extension changes recompute the colour, which is pushed out only when
 * it differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Views.Blocks.Particles;
using Assets.Scripts.Helpers.Spine;
using Assets.Scripts.Helpers.Utility;
using DG.Tweening;
using Spine;
using Spine.Unity;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Views.Blocks {
    public class SpineBlockView : BlockView {
        public const float WipeAnimationDelay = .5f;

        public const float WipeAnimationDuration = 0.266f;

        /// <summary>
        /// Used as the TimeScale of each wipe track entry, so 1 plays the wipe at its authored
        /// speed.
        /// </summary>
        public const float WipeSpeedMultiplier = 1f;

        /// <summary>
        /// Base renderer sorting order. Destroyed adds a selector of 0 to 3 so that some wipe
        /// pieces draw above their neighbours.
        /// </summary>
        public const int LayerOrder = -100;

        /// <summary>
        /// Default colour for block types that have no case in RefreshColor, and also the wipe
        /// colour.
        /// </summary>
        public static readonly Color SolidatedColor = new Color(0f, 0.99f, 0.51f);
        private static readonly Color FallerColor = new Color(1f, 0.15f, 0.5f);
        private static readonly Color UnstableColor = new Color(0.6f, 0.2f, 0.42f);
        private static readonly Color WipeColor = SolidatedColor;
        private static readonly Color LiquidColor = new Color(0f, 0.63f, 1f);
        private static readonly Color AdBlockColor = new Color(1f, 0.45f, 0f);

        /// <summary>
        /// These name animations in the block's Spine skeleton. The directional appear variants are
        /// chosen from the grid step between this block and the block before it in its sequence.
        /// </summary>
        [Header("Appear Animations")]
        [SpineAnimation]
        public string AppearAnimation;
        [SpineAnimation]
        public string AppearLeftAnimation;
        [SpineAnimation]
        public string AppearRightAnimation;
        [SpineAnimation]
        public string AppearUpAnimation;
        [SpineAnimation]
        public string AppearDownAnimation;
        /// <summary>
        /// EnabledChanged picks one of these with RandomElement each time the block is disabled
        /// outside Destroyed.
        /// </summary>
        [Header("Pop Animations")]
        [SpineAnimation]
        public string[] PopAnimations;
        [Header("Drop Animation")]
        [SpineAnimation]
        public string DropAnimation;
        /// <summary>
        /// Destroyed indexes the arrays directly, Mids at 0 and 1 and Sides at 0 to 2, so they need
        /// at least that many entries.
        /// </summary>
        [Header("Wipe Animations")]
        [SpineAnimation]
        public string WipeAnimationLeft;
        [SpineAnimation]
        public string[] WipeAnimationMids;
        [SpineAnimation]
        public string WipeAnimationRight;
        [SpineAnimation]
        public string[] WipeAnimationSides;
        [SpineAnimation]
        public string WipeAnimationMidWithoutReflection;
        [Header("Idle Animation")]
        [SpineAnimation]
        public string IdleAnimation;
        /// <summary>
        /// While their conditions hold, these replace the normal animations (see
        /// _overrideAnimations in Awake).
        /// </summary>
        [Header("Override Animations")]
        [SpineAnimation]
        public string UnstableBlockAnimation;
        [SpineAnimation]
        public string HardBlockAnimation;
        [Header("Liquid Container Animations")]
        [SpineAnimation]
        public string LiquidContainerBlockAnimation;
        [SpineAnimation]
        public string LiquidContainerBlockSpillAnimation;

        private SkeletonAnimation _skeletonAnimation;
        private Renderer _renderer;
        private SpineColorSetter _spineColorSetter;
        /// <summary>
        /// Starts as the default colour (0,0,0,0), so the first SetColor with any opaque colour
        /// always applies.
        /// </summary>
        private Color _currentColor;
        private SpineBlockParticlesPlayer _particlesPlayer;
        /// <summary>
        /// True only while Destroyed assigns Block.Enabled = false. Any EnabledChanged raised
        /// during that assignment therefore skips the pop branch, and the wipe set afterwards plays
        /// instead.
        /// </summary>
        private bool _destroyed;
        private TextMeshPro _textMesh;
        private Sequence _textSequence;
        /// <summary>
        /// Kept in priority order. EnabledChanged uses the first entry whose condition holds.
        /// </summary>
        private OverrideAnimation[] _overrideAnimations;
        private ICollection<IDisposable> _destroyDisposables;
        /// <summary>
        /// The shake from ToggleAttempted. It is killed with completion, which moves the skeleton
        /// back to its local origin before other state changes take effect.
        /// </summary>
        private Tween _shakeTween;

        protected override void Awake() {
            base.Awake();
            _destroyDisposables = new LinkedList<IDisposable>();
            // GetComponentInChildren also searches this GameObject. The skeleton's own renderer is
            // the one whose sortingOrder is changed later.
            _skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
            _renderer = _skeletonAnimation.GetComponent<Renderer>();
            _spineColorSetter = GetComponentInChildren<SpineColorSetter>();
            _particlesPlayer = GetComponentInChildren<SpineBlockParticlesPlayer>();
            // Passing true includes inactive children, so the durability text is found even while
            // it is hidden.
            _textMesh = GetComponentInChildren<TextMeshPro>(true);
            // Array order sets priority, so a block that is both hard and unstable counts as hard.
            // The hard condition excludes the Destroyed type, so a destroyed hard block falls back
            // to normal animations. Only the liquid container loops, and only it has a disable
            // animation (the spill).
            _overrideAnimations = new[] {
                new OverrideAnimation(HardBlockAnimation, () => Block.Type != BlockType.Destroyed && Block.BlockExtension is HardBlockExtension),
                new OverrideAnimation(UnstableBlockAnimation, () => Block.Type == BlockType.Unstable),
                new OverrideAnimation(LiquidContainerBlockAnimation, () => Block.BlockExtension is LiquidBlockExtension, true, LiquidContainerBlockSpillAnimation)
            };
        }

        protected void Start() {
            // Replays the current extension and enabled state, so the view matches a block that
            // was set up before Start.
            ExtensionChanged(Block.BlockExtension);
            EnabledChanged(Block.Enabled);
            // Advances the track by 5000 seconds so a block present at start shows the end of its
            // appear animation rather than playing it.
            _skeletonAnimation.AnimationState.Update(5000f);
            _renderer.sortingOrder = LayerOrder;
        }

        protected override void EnabledChanged(bool e) {
            base.EnabledChanged(e);
            // Completing the shake snaps the skeleton to its origin before a new animation starts.
            _shakeTween.Kill(true);
            var overrideAnim = _overrideAnimations.FirstOrDefault(anim => anim.Condition());
            // With an override active, enabling changes nothing here because RefreshOverrides has
            // already set the override animation. Disabling plays the disable animation before
            // hiding the skeleton, or hides it at once when there is none.
            if (overrideAnim != null) {
                if (!e) {
                    if (!string.IsNullOrEmpty(overrideAnim.DisableAnimation)) {
                        _skeletonAnimation.AnimationState.SetAnimation(0, overrideAnim.DisableAnimation, false).Complete += _ => {
                            _skeletonAnimation.gameObject.SetActive(false);
                        };
                    } else {
                        _skeletonAnimation.gameObject.SetActive(false);
                    }
                }
            } else if (e) {
                RefreshColor();
                _skeletonAnimation.gameObject.SetActive(true);
                // Spilled blocks skip the directional appear: AppearAnimation is set and skipped
                // 1000 seconds ahead to its end, with no particles.
                if (Block.Type != BlockType.Spilled) {
                    var containingSequence = BlockViewData.GetContainingSequence(Block);
                    var appearIndex = -1;
                    if (containingSequence != null) {
                        appearIndex = containingSequence.IndexOf(Block);
                    }
                    // The block appears in place, with stationary particles, when it has no
                    // sequence, when its sequence has fewer than two blocks, or when it is first
                    // in the sequence (index 0, or -1 if IndexOf doesn't find it).
                    if (containingSequence == null || containingSequence.Count < 2 || appearIndex < 1) {
                        _skeletonAnimation.AnimationState.SetAnimation(0, AppearAnimation, false);
                        _particlesPlayer.PlayStationary();
                    } else {
                        var beneath = containingSequence[appearIndex - 1];
                        // diff is the grid step from the previous block. For example, a previous
                        // block at (2,3) and this block at (3,3) give diff (1,0), which selects
                        // appear-right with particles at 0°. x is tested before y, so a diagonal
                        // step uses the horizontal animation, and a zero diff keeps
                        // AppearAnimation at 0°.
                        var diff = Block.GridIndex - beneath.GridIndex;
                        var appear = AppearAnimation;
                        var particleRotation = 0f;
                        if (diff.x > 0) {
                            appear = AppearRightAnimation;
                            particleRotation = 0;
                        } else if (diff.x < 0) {
                            appear = AppearLeftAnimation;
                            particleRotation = 180;
                        } else if (diff.y > 0) {
                            appear = AppearUpAnimation;
                            particleRotation = 90;
                        } else if (diff.y < 0) {
                            appear = AppearDownAnimation;
                            particleRotation = 270;
                        }
                        _skeletonAnimation.AnimationState.SetAnimation(0, appear, false);
                        _particlesPlayer.PlayDirectional(particleRotation);
                    }
                } else {
                    _skeletonAnimation.AnimationState.SetAnimation(0, AppearAnimation, false);
                    _skeletonAnimation.Update(1000f);
                }
            } else if (!_destroyed) {
                _skeletonAnimation.AnimationState.SetAnimation(0, PopAnimations.RandomElement(), false).Complete += entry => {
                    if (_skeletonAnimation.AnimationState.GetCurrent(0) == entry) {
                        _skeletonAnimation.gameObject.SetActive(false);
                    }
                };
                _particlesPlayer.PlayStationary();
            }
        }

        protected override void TypeChanged(BlockType oldType, BlockType type) {
            base.TypeChanged(oldType, type);
            // A type change can switch the unstable override on or off, and RefreshColor also
            // refreshes overrides.
            RefreshColor();
            _shakeTween.Kill(true);
        }

        /// <summary>
        /// NextBasis shares the faller colour, and any type without a case gets SolidatedColor. An
        /// ad-block extension overrides whatever colour the type gave. RefreshOverrides runs before
        /// SetColor.
        /// </summary>
        private void RefreshColor() {
            Color color;
            switch (Block.Type) {
                case BlockType.Faller:
                    color = FallerColor;
                    break;
                case BlockType.NextBasis:
                    color = FallerColor;
                    break;
                case BlockType.Unstable:
                    color = UnstableColor;
                    break;
                case BlockType.Spilled:
                    color = LiquidColor;
                    break;
                default:
                    color = SolidatedColor;
                    break;
            }
            if (Block.BlockExtension is AdBlockExtension) {
                color = AdBlockColor;
            }
            RefreshOverrides();
            SetColor(color);
        }

        private void SetColor(Color color) {
            // Skips redundant pushes. The text is tinted halfway to white, so LiquidColor (0,
            // 0.63, 1) becomes (0.5, 0.815, 1).
            if (!_currentColor.Equals(color)) {
                _currentColor = color;
                _spineColorSetter.SetColor(_currentColor);
                _particlesPlayer.SetColor(_currentColor);
                _textMesh.color = Color.Lerp(_currentColor, Color.white, .5f);
            }
        }

        protected override void Destroyed() {
            base.Destroyed();
            _destroyed = true;
            // The flag is raised only for this assignment and cleared straight after, so later
            // disables pop normally.
            Block.Enabled = false;
            _destroyed = false;
            SetColor(WipeColor);
            // group lists the row indices of the cleared-row group that contains this block's row,
            // and index is this row's position in that list. The cases below branch on group size
            // (1, 2, or more), on whether the row is first, last or middle, and on column x. Any x
            // outside 0 to 6 keeps WipeAnimationMids[0] with selector 0.
            var group = BlockViewData.GetCointainingClearedRowGroup(Block.GridIndex.y);
            var index = group.IndexOf(Block.GridIndex.y);
            var x = Block.GridIndex.x;
            var animation = WipeAnimationMids[0];
            var selector = 0;
            var scale = Vector2.one;
            var angle = 0f;
            // Single row: the end columns use Left or Right with selector 2. Inner columns
            // alternate, with odd x taking Mids[0] and selector 0 and even x taking Mids[1] and
            // selector 1.
            if (group.Count == 1) {
                switch (x) {
                    case 0:
                        animation = WipeAnimationLeft;
                        selector = 2;
                        break;
                    case 1:
                        animation = WipeAnimationMids[0];
                        selector = 0;
                        break;
                    case 2:
                        animation = WipeAnimationMids[1];
                        selector = 1;
                        break;
                    case 3:
                        animation = WipeAnimationMids[0];
                        selector = 0;
                        break;
                    case 4:
                        animation = WipeAnimationMids[1];
                        selector = 1;
                        break;
                    case 5:
                        animation = WipeAnimationMids[0];
                        selector = 0;
                        break;
                    case 6:
                        animation = WipeAnimationRight;
                        selector = 2;
                        break;
                }
            } else if (group.Count == 2) {
                // First row of a pair: the ends use the opposite end animation flipped on both
                // axes, and the inner columns use Sides rotated 180°, mirroring the other row's
                // set.
                if (index == 0) {
                    switch (x) {
                        case 0:
                            animation = WipeAnimationRight;
                            selector = 2;
                            scale.x = -1;
                            scale.y = -1;
                            break;
                        case 1:
                            animation = WipeAnimationSides[2];
                            selector = 0;
                            angle = 180;
                            break;
                        case 2:
                            animation = WipeAnimationSides[1];
                            selector = 1;
                            angle = 180;
                            break;
                        case 3:
                            animation = WipeAnimationSides[0];
                            selector = 0;
                            angle = 180;
                            break;
                        case 4:
                            animation = WipeAnimationSides[1];
                            selector = 1;
                            angle = 180;
                            break;
                        case 5:
                            animation = WipeAnimationSides[2];
                            selector = 0;
                            angle = 180;
                            break;
                        case 6:
                            animation = WipeAnimationLeft;
                            selector = 2;
                            scale.x = -1;
                            scale.y = -1;
                            break;
                    }
                } else {
                    // Other row of a pair: the ends and Sides are unrotated. For the same column
                    // the selectors are the reverse of the first row's; for example, x=2 gets 1 in
                    // the first row and 0 here.
                    switch (x) {
                        case 0:
                            animation = WipeAnimationLeft;
                            selector = 2;
                            break;
                        case 1:
                            animation = WipeAnimationSides[0];
                            selector = 1;
                            break;
                        case 2:
                            animation = WipeAnimationSides[1];
                            selector = 0;
                            break;
                        case 3:
                            animation = WipeAnimationSides[2];
                            selector = 1;
                            break;
                        case 4:
                            animation = WipeAnimationSides[1];
                            selector = 0;
                            break;
                        case 5:
                            animation = WipeAnimationSides[0];
                            selector = 1;
                            break;
                        case 6:
                            animation = WipeAnimationRight;
                            selector = 2;
                            break;
                    }
                }
            } else {
                // Three or more rows: the first row and the last row repeat the two-row cases
                // exactly.
                if (index == 0) {
                    switch (x) {
                        case 0:
                            animation = WipeAnimationRight;
                            selector = 2;
                            scale.x = -1;
                            scale.y = -1;
                            break;
                        case 1:
                            animation = WipeAnimationSides[2];
                            selector = 0;
                            angle = 180;
                            break;
                        case 2:
                            animation = WipeAnimationSides[1];
                            selector = 1;
                            angle = 180;
                            break;
                        case 3:
                            animation = WipeAnimationSides[0];
                            selector = 0;
                            angle = 180;
                            break;
                        case 4:
                            animation = WipeAnimationSides[1];
                            selector = 1;
                            angle = 180;
                            break;
                        case 5:
                            animation = WipeAnimationSides[2];
                            selector = 0;
                            angle = 180;
                            break;
                        case 6:
                            animation = WipeAnimationLeft;
                            selector = 2;
                            scale.x = -1;
                            scale.y = -1;
                            break;
                    }
                } else if (index == group.Count - 1) {
                    switch (x) {
                        case 0:
                            animation = WipeAnimationLeft;
                            selector = 2;
                            break;
                        case 1:
                            animation = WipeAnimationSides[0];
                            selector = 1;
                            break;
                        case 2:
                            animation = WipeAnimationSides[1];
                            selector = 0;
                            break;
                        case 3:
                            animation = WipeAnimationSides[2];
                            selector = 1;
                            break;
                        case 4:
                            animation = WipeAnimationSides[1];
                            selector = 0;
                            break;
                        case 5:
                            animation = WipeAnimationSides[0];
                            selector = 1;
                            break;
                        case 6:
                            animation = WipeAnimationRight;
                            selector = 2;
                            break;
                    }
                } else {
                    // Middle rows: the edge columns use Sides[0] rotated 90° (x=0) or 270° (x=6)
                    // with selector 2. Inner columns use the unreflected mid animation with
                    // selector 3, the highest sorting offset.
                    switch (x) {
                        case 0:
                            animation = WipeAnimationSides[0];
                            angle = 90f;
                            selector = 2;
                            break;
                        case 6:
                            animation = WipeAnimationSides[0];
                            angle = 270f;
                            selector = 2;
                            break;
                        default:
                            animation = WipeAnimationMidWithoutReflection;
                            selector = 3;
                            break;
                    }

                }
            }
            // For example, selector 3 gives a sorting order of -97, which draws above a selector-0
            // piece at -100.
            _renderer.sortingOrder = LayerOrder + selector;
            var entry = _skeletonAnimation.AnimationState.SetAnimation(0, animation, false);
            entry.TimeScale = WipeSpeedMultiplier;
            // The skeleton is hidden only if the wipe is still current. The transform reset runs
            // in both handlers because Spine raises End also when an entry is interrupted or
            // cleared, so a flip or rotation is undone even when a later animation replaces the
            // wipe.
            entry.Complete += e => {
                if (_skeletonAnimation.AnimationState.GetCurrent(0) == e) {
                    _skeletonAnimation.gameObject.SetActive(false);
                }
                _skeletonAnimation.transform.ResetZRotationAndFlip();
            };
            entry.End += e => {
                _skeletonAnimation.transform.ResetZRotationAndFlip();
            };
            // The sign comes from scale and the magnitude keeps the existing size, so (-1,-1)
            // flips both axes without resizing the skeleton. With the default (1,1) the scale
            // stays positive.
            var tSc = _skeletonAnimation.transform.localScale;
            tSc.x = scale.x * Mathf.Abs(tSc.x);
            tSc.y = scale.y * Mathf.Abs(tSc.y);

            _skeletonAnimation.transform.localScale = tSc;

            // Sets only the z rotation and keeps x and y. The default angle of 0 leaves the
            // skeleton unrotated.
            var euA = _skeletonAnimation.transform.localEulerAngles;
            euA.z = angle;
            _skeletonAnimation.transform.localEulerAngles = euA;
        }
        
        protected override void ExtensionChanged(BlockExtension blockExtension) {
            base.ExtensionChanged(blockExtension);
            var hardBlockExtension = blockExtension as HardBlockExtension;
            // The durability text is shown only while the extension is a hard block.
            _textMesh.gameObject.SetActive(hardBlockExtension != null);
            if (hardBlockExtension != null) {
                // The subscription ends with this view.
                hardBlockExtension.Durability.Subscribe(RefreshDurability).AddTo(gameObject);
                // Sets the text right away for the current durability as well as through the
                // subscription.
                RefreshDurability(hardBlockExtension.Durability.Value);
            }
            
            // A new extension can turn the hard or liquid override on or off. RefreshColor then
            // handles the ad-block colour.
            RefreshOverrides();
            RefreshColor();
        }

        /// <summary>
        /// Kills any running pulse so that changes don't stack. The text changes at the peak of a
        /// 0.25 s growth to double scale, then bounces back to normal size over 1 s. A durability
        /// of 0 shows empty text.
        /// </summary>
        private void RefreshDurability(int durability) {
            _textSequence.Kill();
            _textSequence =
                DOTween.Sequence().Append(_textMesh.transform.DOScale(Vector3.one * 2f, .25f).OnComplete(() => {
                    _textMesh.text = durability == 0 ? "" : durability.ToString();
                })).Append(_textMesh.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutBounce));
        }

        private bool AnimationOverridden() {
            return _overrideAnimations.Any(anim => anim.Condition());
        }

        /// <summary>
        /// Every override whose condition holds is set on track 0 in array order, so when several
        /// hold, the last one set ends up current. When none holds but the track still shows an
        /// override animation, the block leaves the override by jumping 1000 seconds into
        /// DropAnimation, to its end.
        /// </summary>
        private void RefreshOverrides() {
            if (AnimationOverridden()) {
                foreach (var overrideAnim in _overrideAnimations) {
                    if (overrideAnim.Condition()) {
                        _skeletonAnimation.AnimationState.SetAnimation(0, overrideAnim.AnimationName, overrideAnim.Loop);
                    }
                }
            } else {
                var current = _skeletonAnimation.AnimationState.GetCurrent(0);
                if (current != null && _overrideAnimations.Any(anim => anim.AnimationName == current.Animation.Name)) {
                    _skeletonAnimation.AnimationState.SetAnimation(0, DropAnimation, false);
                    _skeletonAnimation.Update(1000f);
                }
            }
        }

        protected override void GridIndexChanged(Vector2Int oldVal, Vector2Int newVal) {
            base.GridIndexChanged(oldVal, newVal);
            // Moves never interrupt an override animation.
            if (AnimationOverridden()) {
                return;
            }
            // Only a one-cell downward step while enabled plays the drop. For example, (3,5) to
            // (3,4) gives (0,-1), which equals Vector2Int.down, while a two-cell fall from (3,5)
            // to (3,3) does not match.
            if (Block.Enabled && newVal - oldVal == Vector2Int.down) {
                _skeletonAnimation.AnimationState.SetAnimation(0, DropAnimation, false);
            }
        }

        /// <summary>
        /// Never cuts off a running animation. The non-looping idle starts only when the track is
        /// empty or its current entry has completed.
        /// </summary>
        public override void PlayIdle() {
            base.PlayIdle();
            if (AnimationOverridden()) {
                return;
            }
            var current = _skeletonAnimation.AnimationState.GetCurrent(0);
            if (current != null && !current.IsComplete) {
                return;
            }
            _skeletonAnimation.AnimationState.SetAnimation(0, IdleAnimation, false);
        }

        protected override void ToggleAttempted() {
            base.ToggleAttempted();
            _shakeTween.Kill(true);
            // Only enabled blocks that are unstable or hard shake. The shake is ten moves of 0.025
            // s each to random offsets 0.15 units from the origin, then a return to the origin,
            // 0.275 s in total.
            if (Block.Type == BlockType.Unstable || Block.BlockExtension is HardBlockExtension) {
                if (Block.Enabled) {
                    var seq = DOTween.Sequence();
                    for (var i = 0; i < 10; i++) {
                        seq.Append(_skeletonAnimation.transform.DOLocalMove(UnityEngine.Random.insideUnitCircle.normalized * .15f, .025f));
                    }
                    seq.Append(_skeletonAnimation.transform.DOLocalMove(Vector3.zero, .025f));
                    _shakeTween = seq;
                }
            }
        }

        /// <summary>
        /// Condition is evaluated each time it is checked and reads the live Block state.
        /// DisableAnimation, when set, plays on disable before the skeleton is hidden.
        /// </summary>
        private class OverrideAnimation {
            public string AnimationName { get; private set; }
            public Func<bool> Condition { get; private set; }
            public bool Loop { get; private set; }
            public string DisableAnimation { get; private set; }

            public OverrideAnimation(string animationName, Func<bool> condition, bool loop = false, string disableAnimation = null) {
                Condition = condition;
                AnimationName = animationName;
                Loop = loop;
                DisableAnimation = disableAnimation;
            }
        }
    }
}
