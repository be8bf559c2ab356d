/*
 * Starts its object hidden and shows it after a delay. Start schedules PlayAnimation after Delay
 * seconds and deactivates the object. It then tints each slot whose name matches an entry in
 * AllSlotColors. PlayAnimation reactivates the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;

public class SpineSlotColorSetter : MonoBehaviour
{
    [HideInInspector] public List<SpineSlotColor> AllSlotColors;

    private SkeletonGraphic _skeletonAnimation;

    /// <summary>
    /// Fetches SkeletonGraphic on first access and caches it for later calls.
    /// </summary>
    public SkeletonGraphic SkeletonAnimation
    {
        get
        {
            if (_skeletonAnimation == null)
            {
                _skeletonAnimation = GetComponent<SkeletonGraphic>();
            }

            return _skeletonAnimation;
        }
    }

    public float Delay;

    private void Start()
    {
        // Scheduled before the object is deactivated.
        Invoke("PlayAnimation",Delay);
        gameObject.SetActive(false);
        foreach (var slotColor in AllSlotColors)
        {
            // Uses the first slot whose name matches. Names with no match return null and are
            // skipped by the ?. call.
            var slot = SkeletonAnimation.Skeleton.Slots.FirstOrDefault(x => x.Data.Name == slotColor.SlotName);
            slot?.SetColor(slotColor.SlotColor);
        }
    }

    void PlayAnimation()
    {
        gameObject.SetActive(true);
    }
}

/// <summary>
/// A serializable pair of a Spine slot name and the colour to apply to it.
/// </summary>
[Serializable]
public class SpineSlotColor
{
    public string SlotName;
    public Color SlotColor;
}
