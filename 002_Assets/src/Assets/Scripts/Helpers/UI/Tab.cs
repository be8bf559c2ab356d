/*
 * A single tab button showing a localized label and an icon that switches between active and
 * inactive sprites; setting Active or calling Initialize refreshes it.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Helpers.UI
{
    public class Tab : MonoBehaviour
    {
        [SerializeField]
        private Text _labelText;

        [SerializeField]
        private Image _iconImage;

        private Sprite _activeIcon;
        private Sprite _inactiveIcon;

        private bool _active;

        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                Refresh();
            }
        }

        public void Initialize(string label, Sprite activeIcon, Sprite inactiveIcon)
        {
            _activeIcon = activeIcon;
            _inactiveIcon = inactiveIcon;
            // The label is treated as an I2 Localization term, and its translation is shown.
            _labelText.text = LocalizationManager.GetTranslation(label);

            Refresh();
        }

        private void Refresh()
        {
            // The icon is resized to its sprite's native rect and the parent layout is rebuilt at
            // once, so neighbouring elements adjust in the same frame.
            _iconImage.sprite = Active ? _activeIcon : _inactiveIcon;
            ((RectTransform)_iconImage.transform).sizeDelta = _iconImage.sprite.rect.size;
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)_iconImage.transform.parent);
        }
    }
}
