/*
 * Grid block state: type, enabled flag, grid index, and a swappable BlockExtension that decides
 * toggling, overlap and hit behaviour. Every setter ignores unchanged values and raises its change
 * event only on a real change. Kill marks the block Destroyed and raises both the instance event
 * and the static BlockDestroyed event. Disabling a block that holds a star clears the star and
 * reports it through the static StarGained event.
 */
using System;
using Assets.Scripts.Helpers.GridSystem;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using UnityEngine;

namespace Assets.Scripts.Game.Models.Blocks
{
    public class Block : MonoBehaviour, IGridElement
    {
        private bool _enabled;
        [SerializeField] private BlockType _type;
        private int _durability;
        private BlockExtension _blockExtension;
        private Vector2Int _gridIndex;

        public delegate void BlockTypeChangedEvent(BlockType oldType, BlockType newType);

        public event Action<bool> EnabledChanged;

        public event BlockTypeChangedEvent TypeChanged;

        public event Action DestroyEvent;

        public event Action<BlockExtension> ExtensionChanged;

        public event Action<Vector2Int, Vector2Int> GridIndexChanged;

        public event Action AttemptedToggle;

        /// <summary>
        /// Static events fire for every block, so listeners can follow all blocks without
        /// subscribing to each instance.
        /// </summary>
        public static event Action<Block> BlockDestroyed;
        public static event Action<Block> StarGained;

        public bool HasStar { get; set; }

        public BlockType Type
        {
            get => _type;
            set
            {
                if (Type == value)
                {
                    return;
                }

                BlockType type = Type;
                _type = value;
                TypeChanged?.Invoke(type, value);
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }

                _enabled = value;
                EnabledChanged.SafeInvoke(value);

                // Only the enabled-to-disabled change collects a star; enabling leaves HasStar
                // untouched, and the star is reported once because it is cleared first.
                if (!value && HasStar)
                {
                    HasStar = false;
                    StarGained.SafeInvoke(this);
                }
            }
        }

        public bool CanBeToggled => BlockExtension.CanBeToggled;

        public Vector2Int GridIndex
        {
            get => _gridIndex;
            set
            {
                if (_gridIndex == value)
                {
                    return;
                }

                Vector2Int prevIndex = _gridIndex;
                _gridIndex = value;
                GridIndexChanged.SafeInvoke(prevIndex, value);
            }
        }

        public BlockExtension BlockExtension
        {
            // Creates the default lazily through the setter, so ExtensionChanged fires on the
            // first read. The property never returns null.
            get => _blockExtension ?? (BlockExtension = new StandardBlockExtension(this));
            set
            {
                if (_blockExtension == value)
                {
                    return;
                }

                // Assigning null installs a fresh StandardBlockExtension, which is how extensions
                // detach themselves. If nothing was stored yet, a null assignment returns early
                // above and the getter creates the default later.
                _blockExtension = value ?? new StandardBlockExtension(this);
                ExtensionChanged.SafeInvoke(_blockExtension);
            }
        }

        public void Kill()
        {
            // Only the type changes; Enabled and the extension stay as they are, so EnabledChanged
            // is not raised.
            Type = BlockType.Destroyed;
            DestroyEvent.SafeInvoke();
            BlockDestroyed.SafeInvoke(this);
        }

        public bool Overlap(IGridElement other)
        {
            // Elements that are not blocks arrive as null; every extension here returns false
            // anyway.
            return BlockExtension.Overlap(other as Block);
        }

        public void Hit()
        {
            BlockExtension.Hit();
        }

        public void AttemptToggle()
        {
            // Only announces the attempt; CanBeToggled is not checked here, so the listeners
            // decide.
            AttemptedToggle.SafeInvoke();
        }
    }
}
