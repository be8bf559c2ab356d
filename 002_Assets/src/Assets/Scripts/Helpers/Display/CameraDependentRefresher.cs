/*
 * Base for components that redo work when the main camera changes: in LateUpdate it snapshots the
 * camera's projection mode, orthographic size, field of view and position, and calls the
 * subclass's Refresh when that snapshot differs from the previous frame's.
 */
using UnityEngine;

namespace Assets.Scripts.Helpers.Display
{
    public abstract class CameraDependentRefresher : MonoBehaviour
    {
        protected Camera Camera {
            get { return _camera ?? (_camera = Camera.main); }
        }

        private Camera _camera;
        private CameraParameters _prevCamParams;

        protected virtual void LateUpdate()
        {
            if (IsRefreshRequired()) Refresh();
        }

        private bool IsRefreshRequired()
        {
            var camParams = new CameraParameters
            {
                IsOrthographic = Camera.orthographic,
                OrthographicSize = Camera.orthographicSize,
                FieldOfView = Camera.fieldOfView,
                Position = Camera.transform.position
            };

            // The first snapshot is compared with a zeroed default, so the first LateUpdate
            // refreshes for any camera with a non-zero field of view.
            var result = !camParams.Equals(_prevCamParams);

            _prevCamParams = camParams;

            return result;
        }

        protected abstract void Refresh();

        private struct CameraParameters
        {
            public bool IsOrthographic;
            public float OrthographicSize;
            public float FieldOfView;
            public Vector3 Position;

            public bool Equals(CameraParameters obj)
            {
                // Floats are compared approximately and Vector3 == has Unity's small tolerance;
                // rotation is not tracked, so turning the camera triggers nothing.
                return IsOrthographic == obj.IsOrthographic &&
                       Mathf.Approximately(OrthographicSize, obj.OrthographicSize) &&
                       Mathf.Approximately(FieldOfView, obj.FieldOfView) &&
                       Position == obj.Position;
            }
        }
    }
}
