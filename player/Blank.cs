// Blank placeholders for inspector references that the game needs filled but that nothing
// particular needs: blank art, empty texts and buttons, as an empty scene file would hold them.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Objects are created only for fields that are still null, so references that are already set
    /// are left alone.
    /// </summary>
    public static class Blank
    {
        /// <summary>
        /// DeclaredOnly is needed because FillComponent walks the base types itself; without it,
        /// inherited public fields would be visited again at each level.
        /// </summary>
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Types from this assembly are the ones Make can create, and the base-type walk stops when
        /// it reaches one.
        /// </summary>
        private static readonly Assembly Engine = typeof(UnityEngine.Object).Assembly;

        /// <summary>Fills every null engine-typed inspector field of the game's components under root.</summary>
        public static void Fill(GameObject root)
        {
            // Inactive children count as well (true). Components whose type comes from the engine
            // assembly, such as Transform or Image, are skipped, so only game scripts get filled.
            foreach (var component in root.GetComponentsInChildren<Component>(true).Where(c => c.GetType().Assembly != Engine))
                FillComponent(component);
        }

        public static void FillComponent(Component component)
        {
            // Goes from the component's own type up through its bases and stops at the first
            // engine type, e.g. MonoBehaviour, so fields declared in game base classes are filled
            // too.
            for (var t = component.GetType(); t != null && t.Assembly != Engine; t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    // Follows the inspector's serialization rule: the field must be public or
                    // marked [SerializeField], and neither readonly nor [NonSerialized].
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    var value = f.GetValue(component);
                    // An empty string field that carries an attribute whose type is named
                    // SpineAnimation is given its own field name as its value.
                    if (f.FieldType == typeof(string) && string.IsNullOrEmpty((string)value)
                        && f.GetCustomAttributes().Any(a => a.GetType().Name == "SpineAnimation"))
                        f.SetValue(component, f.Name);
                    else if (value is UnityEngine.Object o ? o == null : value == null)
                    {
                        // Make returns null for non-engine, abstract or non-Object field types,
                        // and those fields stay null.
                        var blank = Make(f.FieldType, f.Name, component.transform);
                        if (blank != null) f.SetValue(component, blank);
                    }
                }
        }

        /// <summary>A blank object of an engine type: a child object for components, a bare asset otherwise.</summary>
        public static UnityEngine.Object Make(Type type, string name, Transform parent)
        {
            // Only concrete Object types from the engine assembly are created; everything else
            // gets null.
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type) || type.Assembly != Engine || type.IsAbstract) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // UI types need a RectTransform from the start, as do children of a RectTransform
                // parent; other objects get a plain Transform.
                var ui = parent is RectTransform || type == typeof(RectTransform) || type.Namespace == "UnityEngine.UI" || type.Namespace == "TMPro";
                var go = new GameObject(name, ui ? new[] { typeof(RectTransform) } : null);
                go.transform.SetParent(parent, false);
                if (type == typeof(GameObject)) return go;
                // A requested Transform or RectTransform is already on the new object, so it is
                // looked up rather than added.
                return go.GetComponent(type) ?? go.AddComponent(type);
            }
            // A 4×4 blank texture covers the whole sprite, with the pivot at its centre.
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            // 44100 samples on one channel at 44100 Hz: one second of silence.
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 44100, 1, 44100, false);
            // A type with no parameterless constructor, public or not, gives null, and its field
            // stays unset.
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
