/*
 * Tints a Spine skeleton taken from a SkeletonAnimation or SkeletonGraphic on the same object.
 * SetColor applies one color to every slot except those whose slot name contains any of the listed
 * substrings. That filtered slot list is built on first use and cached.
 */
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Helpers.Spine
{
    public class SpineColorSetter : MonoBehaviour
    {
        [SpineSlot]
        public string[] SlotsRaw;

        [SpineSlot]
        public string[] ExcludedSlots;

        private Slot[] _slots;
        private Skeleton _skeleton;

        private Slot[] Slots
        {
            get
            {
                // The cached array is never rebuilt, so later changes to the skeleton's slots are
                // not reflected.
                if (_slots == null)
                    _slots = Skeleton.Slots.Where(x => !x.Data.Name.Contains("yansima") &&
                                                       !x.Data.Name.Contains("satir_sol") &&
                                                       !x.Data.Name.Contains("satir_sag") &&
                                                       !x.Data.Name.Contains("satir_yan") &&
                                                       !x.Data.Name.Contains("satir_orta") &&
                                                       !x.Data.Name.Contains("sivi") &&
                                                       !x.Data.Name.Contains("kanat") &&
                                                       !x.Data.Name.Contains("hale") &&
                                                       !x.Data.Name.Contains("damla")).ToArray();
                return _slots;
            }
        }

        private Skeleton Skeleton
        {
            get
            {
                // SkeletonAnimation is preferred and SkeletonGraphic is looked up only when it is
                // absent; if neither exists the field stays null and the lookup is repeated on the
                // next access.
                if (null == _skeleton)
                {
                    var animation = GetComponent<SkeletonAnimation>();
                    if (animation)
                    {
                        _skeleton = animation.Skeleton;
                        return _skeleton;
                    }

                    var graphic = GetComponent<SkeletonGraphic>();
                    if (graphic) _skeleton = graphic.Skeleton;
                }

                return _skeleton;
            }
        }

        public void SetColor(Color color)
        {
            foreach (var slot in Slots)
                slot.SetColor(color);
        }
    }
}
