/*
 * Animates a bomb falling from SpawnPoint to TargetPoint, then clears the lowest rows of the level
 * grid. Drop arms it and stores the row count and an optional callback. Update then moves it along
 * TravelCurve each frame and, once the timer passes TravelDuration, disables the enabled blocks in
 * those rows.
 */
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Helpers.Util;
using System;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Models.Bombs
{
    public class Bomb : MonoBehaviour
    {
        public Vector2 SpawnPoint;
        public Vector2 TargetPoint;
        public float TravelDuration;
        public AnimationCurve TravelCurve;
        public event Action OnExplode;
        public event Action OnDrop;

        private Action _callback;

        private float _timer;
        private int _destroyedRowAmount;
        private bool _active;

        protected LevelManager LevelManager { get; private set; }

        [Inject]
        public void Initialize(LevelManager levelManager)
        {
            LevelManager = levelManager;
        }

        private void Start()
        {
            // The bomb stays hidden until Drop shows it.
            gameObject.SetActive(false);
        }

        private void Update()
        {
            if (!_active) return;
            _timer += Time.deltaTime;
            // Vector2.Lerp clamps its factor to 0..1, so the curve's output sets how far along the
            // path the bomb is.
            transform.position = Vector2.Lerp(SpawnPoint, TargetPoint, TravelCurve.Evaluate(_timer / TravelDuration));

            if (_timer > TravelDuration)
            {
                // Rows count from y = 0; with rowAmount 2, rows 0 and 1 are cleared in every
                // column.
                for (var y = 0; y < _destroyedRowAmount; y++)
                {
                    for (var x = 0; x < LevelManager.Grid.Dimensions.x; x++)
                    {
                        var block = LevelManager.Grid[x, y];
                        if (block.Enabled)
                        {
                            block.Enabled = false;
                        }
                    }
                }

                // Clearing _active stops later frames from clearing again; the callback runs
                // before OnExplode subscribers.
                _active = false;
                _callback.SafeInvoke();
                OnExplode.SafeInvoke();
            }
        }

        public void Drop(int rowAmount, Action callback = null)
        {
            gameObject.SetActive(true);
            _active = true;
            _timer = 0;
            transform.position = SpawnPoint;
            _destroyedRowAmount = rowAmount;
            _callback = callback;
            OnDrop.SafeInvoke();
        }
    }
}
