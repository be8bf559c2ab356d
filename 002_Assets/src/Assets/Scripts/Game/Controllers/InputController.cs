/*
 * Turns screen touches into grid interactions. Each frame it projects every touch onto the z = 0
 * plane in the grid's local space and tracks per-finger state in a dictionary keyed by finger id.
 * It walks from the last position to the current one in half-cell steps, so fast swipes do not
 * skip cells. Each affected cell is sent to the level manager, and the result it returns decides
 * which cells the same stroke may touch next. Fingers that lift have their state and block
 * sequence removed.
 */
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.Utility;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Assets.Scripts.Game.Controllers
{
    public class InputController : MonoBehaviour
    {
        private LevelManager _levelManager;
        Dictionary<int, TouchData> _touchData;
        private BlockViewData _blockViewData;

        /// <summary>
        /// Half of one cell's width in grid-local units; it is both the hit radius around a cell
        /// centre and the step length used when interpolating a swipe.
        /// </summary>
        private float Tolerance
        {
            get { return _levelManager.Grid.SizePerElement.x / 2f; }
        }

        void Awake()
        {
            _touchData = new Dictionary<int, TouchData>();
        }

        void Update()
        {
            ProcessTouches();
        }

        [Inject]
        public void Initialize(LevelManager levelManager, BlockViewData blockViewData)
        {
            _levelManager = levelManager;
            _blockViewData = blockViewData;
        }

        void ProcessTouches()
        {

            // While a UI element is selected, touches are ignored so they don't also draw on the
            // grid.
            if (EventSystem.current.currentSelectedGameObject)
            {
                return;
            }

            var touches = PliqUtils.GetTouches();

            // The plane faces -z through the origin, which matches the grid's z = 0 surface, so
            // the ray hit becomes a point on the board.
            var plane = new Plane(Vector3.back, Vector3.zero);
            var camera = Camera.main;

            foreach (var touch in touches)
            {
                float distance;
                var ray = camera.ScreenPointToRay(touch.position);

                // A ray that misses the plane ends processing for the whole frame, including the
                // finger cleanup further down.
                if (!plane.Raycast(ray, out distance))
                {
                    return;
                }


                var point = _levelManager.Grid.transform.InverseTransformPoint(ray.GetPoint(distance));

                TouchData touchData;
                // A new finger interacts only at its landing point; later frames interpolate from
                // the position stored at the end of this loop.
                if (!_touchData.TryGetValue(touch.fingerId, out touchData))
                {
                    touchData = new TouchData();
                    _touchData.Add(touch.fingerId, touchData);
                    PerformInteraction(point, touchData, touch.fingerId);
                }
                else
                {
                    // Steps from the last point toward the current one by at most the tolerance,
                    // interacting at each step. With a tolerance of 0.5 and a move from x = 0 to x
                    // = 1.2, it interacts at 0, 0.5 and 1.0 and stops at 1.2; that point is the
                    // start of the next frame's walk.
                    var tol = Tolerance;
                    var last = touchData.LastTouchLocation;

                    while (Vector3.Distance(last, point) > 0.001f)
                    {
                        PerformInteraction(last, touchData, touch.fingerId);
                        last = Vector3.MoveTowards(last, point, tol);
                    }
                }

                touchData.LastTouchLocation = point;
            }

            // ToList copies the stale entries first, because removing keys while enumerating the
            // dictionary would throw.
            foreach (var pair in _touchData.Where(pair => touches.All(touch => touch.fingerId != pair.Key)).ToList())
            {
                _touchData.Remove(pair.Key);
                _blockViewData.RemoveSequence(pair.Key);
            }
        }

        /// <summary>
        /// Checks every grid cell and acts on those whose centre lies within the tolerance of pos.
        /// The z of the touch point is dropped by the Vector2 conversion.
        /// </summary>
        void PerformInteraction(Vector2 pos, TouchData data, int fingerId)
        {
            var tol = Tolerance;

            for (int i = 0; i < _levelManager.Grid.Dimensions.x; i++)
            for (int j = 0; j < _levelManager.Grid.Dimensions.y; j++)
            {
                var index = new Vector2Int(i, j);

                if (Vector2.Distance(_levelManager.Grid.GetIndexLocation(index), pos) >= tol)
                {
                    continue;
                }

                // The cell just interacted with is skipped, so a finger resting on one cell does
                // not interact with it repeatedly.
                var interact = data.LastInteractedLocation != index;

                // The result of the previous interaction locks the stroke's mode: Erase only
                // affects enabled cells, Draw and Drop only affect disabled ones, and any other
                // result adds no filter.
                switch (data.TouchResult)
                {
                    case LevelInteractionResult.Erase:
                        interact = interact && _levelManager.Grid[index].Enabled;
                        break;
                    case LevelInteractionResult.Draw:
                    case LevelInteractionResult.Drop:
                        interact = interact && !_levelManager.Grid[index].Enabled;
                        break;
                }

                if (!interact)
                {
                    continue;
                }

                _blockViewData.AppendSequence(fingerId, _levelManager.Grid[index]);
                
                data.LastInteractedLocation = index;
                // Stores the level manager's result so it filters the rest of this finger's
                // stroke.
                data.TouchResult = _levelManager.Interact(index);

            }
        }
    }

    /// <summary>
    /// Per-finger state that lasts from touch-down until the finger is no longer reported.
    /// </summary>
    public class TouchData
    {
        public Vector3 LastTouchLocation { get; set; }
        /// <summary>
        /// Nullable so that a fresh touch has no previous cell and its first cell always passes the
        /// same-cell check.
        /// </summary>
        public Vector2Int? LastInteractedLocation { get; set; }

        public LevelInteractionResult TouchResult { get; set; }
    }
}
