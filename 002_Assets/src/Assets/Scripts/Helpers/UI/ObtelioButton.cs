using System;
using Assets.Scripts.Helpers.Util;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Helpers.UI
{
    /// <summary>
    /// A button that fires once. IsActivated is set by whoever fires it, a click here or a caller
    /// that reads the touches itself, so the two never both fire.
    /// </summary>
    public class ObtelioButton : MonoBehaviour, IPointerClickHandler
    {
        public Action OnClick;
        public bool IsActivated;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActivated) return;

            IsActivated = true;
            OnClick.SafeInvoke();
        }
    }
}
