/*
 * Base class for block visuals that turns the sibling Block model's events into virtual hooks.
 * Awake finds the Block on the same GameObject and connects its enabled, type, destroy, extension,
 * grid-index and toggle events to empty virtual methods, which subclasses override. The Initialize
 * method, injected by Zenject, adds the view to the shared BlockViewData list, and OnDestroy takes
 * it out again.
 */
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Data;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.Blocks {
    [RequireComponent(typeof(Block))]
    public abstract class BlockView : MonoBehaviour {
        public Block Block { get; private set; }
        protected BlockViewData BlockViewData { get; private set; }

        [Inject]
        public void Initialize(BlockViewData blockViewData) {
            BlockViewData = blockViewData;
            // The view joins the shared BlockViewData registry, where other code can reach it.
            // OnDestroy removes it, so the list doesn't keep views whose objects are gone.
            BlockViewData.BlockViews.Add(this);
        }

        protected virtual void Awake() {
            Block = GetComponent<Block>();
            Block.EnabledChanged += EnabledChanged;
            Block.TypeChanged += TypeChanged;
            Block.DestroyEvent += Destroyed;
            Block.ExtensionChanged += ExtensionChanged;
            Block.GridIndexChanged += GridIndexChanged;
            Block.AttemptedToggle += ToggleAttempted;
        }

        protected virtual void OnDestroy() {
            Block.DestroyEvent -= Destroyed;
            BlockViewData.BlockViews.Remove(this);
        }

        protected virtual void EnabledChanged(bool e) {
        }

        protected virtual void TypeChanged(BlockType old, BlockType type) {
        }

        protected virtual void Destroyed() {
        }

        protected virtual void ExtensionChanged(BlockExtension blockExtension) {
        }

        protected virtual void GridIndexChanged(Vector2Int oldVal, Vector2Int newVal) {
        }

        protected virtual void ToggleAttempted() {
        }

        /// <summary>
        /// This public hook does nothing in the base class; each subclass decides whether an idle
        /// animation may start.
        /// </summary>
        public virtual void PlayIdle() {
        }
    }
}
