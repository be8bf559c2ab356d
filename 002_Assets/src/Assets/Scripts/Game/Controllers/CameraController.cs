/*
 * Frames the level grid's width with an orthographic camera. The injected level manager's shift
 * and level-initialized events recompute the camera size and a target height. Update eases the
 * camera toward that target every frame.
 */
using Assets.Scripts.Game.Models.Levels;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Controllers
{
    [RequireComponent(typeof(Camera))]
    public class CameraController : MonoBehaviour
    {
        #region Inspector Fields

        /// <summary>
        /// Offset added to both Horizontal and vertical visibility
        /// </summary>
        public float OrthographicSizeOffset;

        public float HeightOffset;

        public float MaxAspect;

        [Header("Tall Aspect Adaptation")]
        public float TallAspectThreshold;

        public float TallAspectHeightOffset;

        #endregion

        #region Variables

        private LevelManager _levelManager;
        private Camera _camera;

        private Vector3 _targetPosition;

        #endregion

        /// <summary>
        /// Caps the screen aspect at MaxAspect, which bounds how much the orthographic size can
        /// shrink on wide screens.
        /// </summary>
        private float Aspect { get { return Mathf.Min(MaxAspect, _camera.aspect); } }

        /// <summary>
        /// Uses the level manager injected through Initialize. The first refresh sets the size and
        /// target from the current grid.
        /// </summary>
        public void Start()
        {
            _camera = GetComponent<Camera>();
            _levelManager.OnShift += RefreshCamera;
            _levelManager.OnLevelInitilized += RefreshCamera;
            _targetPosition = transform.position;
            RefreshCamera();
        }

        private void Update()
        {
            // Each frame closes Time.deltaTime × 20 of the remaining distance, which is about a
            // third at 60 fps.
            transform.position = Vector3.Lerp(transform.position, _targetPosition, Time.deltaTime * 20f);
        }

        [Inject]
        public void Initialize(LevelManager levelManager)
        {
            _levelManager = levelManager;
        }

        /// <summary>
        /// The size changes at once and only the position is eased. For grid width 10 and aspect
        /// 0.5, the half-height is 10 × 2 / 2 = 10. The offset pads the size, but the height uses
        /// the unpadded value, and aspects below TallAspectThreshold add TallAspectHeightOffset.
        /// </summary>
        public void RefreshCamera()
        {
            var pos = transform.position;
            var orthoSize = _levelManager.Grid.Dimensions.x * (1f / Aspect) / 2;
            _camera.orthographicSize = orthoSize + OrthographicSizeOffset;
            pos.y = _levelManager.Grid.transform.position.y + orthoSize + HeightOffset +
                    (Aspect < TallAspectThreshold ? TallAspectHeightOffset : 0);
            _targetPosition = pos;
        }
    }
}
