/*
 * Raises OnPointerDownHandler when a pointer is pressed on this object; with no subscriber nothing
 * happens.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerEnterEvent : MonoBehaviour, IPointerDownHandler
{
    public Action OnPointerDownHandler;
    public void OnPointerDown(PointerEventData eventData)
    {
        OnPointerDownHandler?.Invoke();
    }
}
