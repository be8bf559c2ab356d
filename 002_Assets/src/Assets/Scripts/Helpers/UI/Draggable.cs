/*
 * Relays the event system's begin-drag, drag and end-drag callbacks as C# events, so other code
 * can react to drags.
 */
using System;
using Assets.Scripts.Helpers.Util;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Helpers.UI
{
    public class Draggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Each event passes on the event system's PointerEventData; an event with no subscriber is
        /// skipped.
        /// </summary>
        public event Action<PointerEventData> OnBeginDragEvent, OnDragEvent, OnEndDragEvent;

        public void OnBeginDrag(PointerEventData eventData)
        {
            OnBeginDragEvent.SafeInvoke(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            OnDragEvent.SafeInvoke(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            OnEndDragEvent.SafeInvoke(eventData);
        }
    }
}
