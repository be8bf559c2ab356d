/*
 * Shows one badge slot. SetIcon works out whether the badge is unlocked and updates the star count
 * text at once. It then squashes the slot's X scale to zero and back with a two-loop yoyo tween,
 * and swaps the locked and unlocked objects and the sprite at each step end.
 */
using Assets.Scripts.Helpers.UI;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    public class BadgeView : MonoBehaviour
    {
        private const float AppearDuration = 0.1f;
        private const float JumpScale = 1.5f;

        [SerializeField]
        private Image _icon;

        [SerializeField]
        private TextMeshProUGUI _remainingStarText;

        [SerializeField]
        private GameObject _unlockedGameObject;

        [SerializeField]
        private GameObject _lockedGameObject;

        private bool _seen;
        private bool _unlocked;
        private Tween _tween;

        public void SetIcon(Sprite sprite, int starsRemaining, bool seen)
        {
            // Zero or fewer remaining stars counts as unlocked: 0 or -3 unlock, while 1 stays
            // locked.
            _unlocked = (starsRemaining <= 0);
            _seen = seen;


            // Killing the previous tween runs its OnKill, which snaps the scale back to one, so
            // rapid calls don't leave the badge half-squashed.
            _tween.Kill();

            // OnStepComplete fires after each of the two loops. The first time the slot is at zero
            // width, so the swap happens while it is edge-on and unseen.
            _tween = transform.DOScaleX(0, AppearDuration)
                .SetLoops(2, LoopType.Yoyo)
                .OnStepComplete(() =>
                {
                    _unlockedGameObject.SetActive(_unlocked);
                    _lockedGameObject.SetActive(!_unlocked);
                    _icon.sprite = sprite;
                    RefreshNotificationState();
                })
                .OnKill(() => { transform.localScale = Vector3.one; });

            _remainingStarText.text = starsRemaining.ToString();
        }


        private void RefreshNotificationState()
        {
        }
    }
}
