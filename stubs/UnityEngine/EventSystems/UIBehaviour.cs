// Stand-in for UnityEngine.EventSystems.UIBehaviour and BaseRaycaster: the base of UI components and of the raycasters the event system asks.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    // Enabled raycasters register themselves, as Unity's RaycasterManager keeps them.
    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> All = new List<BaseRaycaster>();

        // Overlay canvases come before camera canvases: higher priority first.
        public virtual int sortOrderPriority => int.MinValue;

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected virtual void OnEnable()
        {
            if (!All.Contains(this)) All.Add(this);
        }

        protected virtual void OnDisable() => All.Remove(this);
    }
}
