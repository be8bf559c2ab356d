// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text): they hold what they would draw and can be hit by the GraphicRaycaster.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        public RectTransform rectTransform => (RectTransform)transform;

        // The nearest canvas above (or on) this object.
        public Canvas canvas => GetComponentInParent<Canvas>();

        // Hidden from rays by a CanvasGroup above that does not block raycasts.
        public virtual bool Raycast(Vector2 screenPoint, Camera eventCamera) =>
            CanvasGroup.Allows(transform, g => g.blocksRaycasts);
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        private float _fillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
