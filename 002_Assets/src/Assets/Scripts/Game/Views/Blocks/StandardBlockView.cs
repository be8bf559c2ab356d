/*
 * Animates a block's model and tints it by block state. Enabling spins the model in from a random
 * rotation and scales it to full size, except toppings, which drop in from above. Disabling spins
 * and shrinks the model to zero, then hides it. A type change fades the material to that type's
 * colour, unless a hard extension with durability left chooses the colour instead. Each durability
 * change on a hard extension replays that colouring.
 */
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using DG.Tweening;
using UniRx;
using UnityEngine;
using System;

namespace Assets.Scripts.Game.Views.Blocks
{
    public class StandardBlockView : BlockView
    {
        /// <summary>
        /// The spin and scale tweens take 0.25 s; colour fades take twice as long, 0.5 s.
        /// </summary>
        private const float AnimationDuration = 0.25f;
        private const float ToppingFallDistance = 20f;
        private const float ToppingFallDuration = 0.5f;

        public Transform Model;
        public Renderer ColorRenderer;

        /// <summary>
        /// Faller and next-basis blocks share one colour; any type not listed below uses the
        /// solidated colour.
        /// </summary>
        private static readonly Color SolidatedColor = new Color(0f, 0.99f, 0.51f);
        private static readonly Color FallerColor = new Color(1f, 0.15f, 0.5f);
        private static readonly Color UnstableColor = new Color(0.76f, 0f, 0.98f);
        private static readonly Color ToppingColor = Color.blue;
        private static readonly Color HardColor = new Color(0.15f, 0.47f, 0.5f);
        private static readonly Color SoftColor = Color.cyan;

        /// <summary>
        /// Holds the current enable or disable animation, so the next state change can finish it
        /// and replace it.
        /// </summary>
        private Sequence _tweenSequence;

        protected override void Awake()
        {
            base.Awake();
            // Applies the block's current extension and enabled state right away, so the view
            // matches the model from the start.
            ExtensionChanged(Block.BlockExtension);
            EnabledChanged(Block.Enabled);
            // Kill(true) completes the sequence EnabledChanged just built, so a spawned block
            // appears in its end pose without animating.
            _tweenSequence?.Kill(true);
        }

        protected override void EnabledChanged(bool e)
        {
            base.EnabledChanged(e);
            // The old sequence is completed before the new one starts. For example, a disable
            // interrupted by a re-enable runs its hide callback first, and the model is then shown
            // again below.
            _tweenSequence?.Kill(true);
            _tweenSequence = DOTween.Sequence();

            if (e)
            {
                Model.gameObject.SetActive(true);
                if (Block.Type != BlockType.Topping)
                {
                    Model.localRotation = UnityEngine.Random.rotation;
                    // Scales to one from whatever scale the model has, such as zero after a
                    // disable.
                    _tweenSequence
                        .Append(Model.DOLocalRotateQuaternion(Quaternion.identity, AnimationDuration))
                        .Join(Model.DOScale(Vector3.one, AnimationDuration));
                }
                else
                {
                    // The resting position is captured before the model is lifted.
                    var localPosition = Model.localPosition;
                    Model.localScale = Vector3.one;
                    Model.localRotation = Quaternion.identity;
                    // Scale and rotation snap at once; only the 20-unit linear drop over 0.5 s is
                    // animated.
                    Model.localPosition += new Vector3(0, ToppingFallDistance, 0);
                    _tweenSequence.Append(Model.DOLocalMove(localPosition, ToppingFallDuration).SetEase(Ease.Linear));
                }
            }
            else 
            {
                // The model is hidden only after the shrink finishes, or when the next state
                // change completes this sequence.
                _tweenSequence
                    .Append(Model.DOLocalRotateQuaternion(UnityEngine.Random.rotation, AnimationDuration))
                    .Join(Model.DOScale(Vector3.zero, AnimationDuration))
                    .OnComplete(() => Model.gameObject.SetActive(false));
            }
        }

        protected override void TypeChanged(BlockType oldType, BlockType type)
        {
            base.TypeChanged(oldType, type);

            Color endColor;

            // Durability 2 or more shows HardColor and durability 1 shows SoftColor. At 0, or for
            // other extensions, the block type decides the colour.
            if (Block.BlockExtension is HardBlockExtension blockExtension && blockExtension.Durability.Value > 0)
            {
                endColor = blockExtension.Durability.Value > 1 ? HardColor : SoftColor;
            }
            else
            {
                switch (type)
                {
                    case BlockType.Faller: endColor = FallerColor; break;
                    case BlockType.NextBasis: endColor = FallerColor; break;
                    case BlockType.Unstable: endColor = UnstableColor; break;
                    case BlockType.Topping: endColor = ToppingColor; break;
                    default: endColor = SolidatedColor; break;
                }
            }

            // Accessing material gives this renderer its own material instance, so the fade
            // affects only this block.
            ColorRenderer.material.DOColor(endColor, AnimationDuration * 2);
        }

        protected override void Destroyed()
        {
            base.Destroyed();
            // Destroying the view also marks the model block as disabled.
            Block.Enabled = false;
        }

        protected override void ExtensionChanged(BlockExtension blockExtension)
        {
            base.ExtensionChanged(blockExtension);
            if (blockExtension is HardBlockExtension hbe)
            {
                // Each durability change recolours the block by replaying TypeChanged with the
                // current type, until this view is destroyed.
                hbe.Durability.Subscribe(dur => TypeChanged(Block.Type, Block.Type)).AddTo(gameObject);
            }
        }
    }
}
