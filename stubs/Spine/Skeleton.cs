// Stand-in for Spine's runtime data (Spine): animations as names with a duration, skeleton data, skeletons and slots with colours.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }
        public float Duration { get; set; }
    }

    public class SlotData
    {
        public SlotData(string name) { Name = name; }
        public string Name { get; }
    }

    // Animation durations by name; a name it doesn't list gets DefaultDuration, so blank-art scenes run.
    public class SkeletonData
    {
        private readonly Dictionary<string, Animation> _animations = new Dictionary<string, Animation>();

        public SkeletonData(IDictionary<string, float> durations, IEnumerable<string> slotNames, float defaultDuration)
        {
            if (durations != null)
                foreach (var pair in durations) _animations[pair.Key] = new Animation(pair.Key, pair.Value);
            if (slotNames != null)
                foreach (var name in slotNames) Slots.Add(new SlotData(name));
            DefaultDuration = defaultDuration;
        }

        public List<SlotData> Slots { get; } = new List<SlotData>();
        public float DefaultDuration { get; }

        /// <summary>
        /// An unknown name gets a new animation here, unlike Spine, whose SetAnimation throws when
        /// the skeleton data has no animation of that name.
        /// </summary>
        internal Animation GetAnimation(string name)
        {
            if (name == null) throw new System.ArgumentNullException(nameof(name));
            if (!_animations.TryGetValue(name, out var animation))
                _animations[name] = animation = new Animation(name, DefaultDuration);
            return animation;
        }
    }

    public class Slot
    {
        public float r = 1f, g = 1f, b = 1f, a = 1f;

        public Slot(SlotData data) { Data = data; }
        public SlotData Data { get; }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            foreach (var slotData in data.Slots) Slots.Add(new Slot(slotData));
        }

        public List<Slot> Slots { get; } = new List<Slot>();
    }
}

namespace Spine.Unity
{
    using UnityEngine;

    public static class SkeletonExtensions
    {
        public static Color GetColor(this Slot s) => new Color(s.r, s.g, s.b, s.a);

        public static void SetColor(this Slot slot, Color color)
        {
            slot.r = color.r; slot.g = color.g; slot.b = color.b; slot.a = color.a;
        }

        /// <summary>
        /// The body is empty, so the skeleton's colour never changes here, unlike spine-unity,
        /// which copies the colour's four channels onto the skeleton.
        /// </summary>
        public static void SetColor(this Skeleton skeleton, Color color)
        {
        }
    }
}
