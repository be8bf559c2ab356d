/*
 * Renders one leaderboard row from a LeaderboardEntryData: the avatar, the name, and the score and
 * rank with thousands separators. Initialize also sets the row's background color. ReInitialize
 * keeps the color but re-activates the GameObject, and both force an immediate layout rebuild of
 * the text's parent and set IsActive. Deactivate puts the default avatar back and hides the row,
 * so IsActive marks which rows are showing data.
 */
using System.Globalization;
using Assets.Scripts.Social;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    public class LeaderboardEntryView : MonoBehaviour
    {
        [SerializeField]
        private Image _backgroundImage;

        [SerializeField]
        private Text _rankText;

        [SerializeField]
        private Image _avatarImage;

        [SerializeField]
        private Text _nameText;

        [SerializeField]
        private Text _scoreText;

        public bool IsActive;

        public void Initialize(LeaderboardEntryData data, Color color, bool showAvatar)
        {
            // When avatars are off, or the entry has no avatar, the shared default icon from
            // FacebookFriendsAvatarController is used.
            if (!showAvatar)
            {
                _avatarImage.sprite = FacebookFriendsAvatarController.DefaultAvatarIcon;
            }
            else if (data.Avatar != null)
            {
                _avatarImage.sprite = data.Avatar;
            }
            else
            {
                _avatarImage.sprite = FacebookFriendsAvatarController.DefaultAvatarIcon;
            }

            _nameText.text = data.Name;
            // "n0" with the invariant culture groups digits with commas and no decimals on every
            // device locale, so 1234567 becomes 1,234,567.
            _scoreText.text = data.Score.ToString("n0", CultureInfo.InvariantCulture);
            _rankText.text = data.Rank.ToString("n0", CultureInfo.InvariantCulture);
            _backgroundImage.color = color;
            // Don't remove this!
            // If you remove this, you get random Leaderboard Jump Bug
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rankText.transform.parent as RectTransform);
            IsActive = true;
        }

        /// <summary>
        /// Unlike Initialize, this leaves the background color as it was and turns the GameObject
        /// back on after Deactivate hid it.
        /// </summary>
        public void ReInitialize(LeaderboardEntryData data, bool showAvatar)
        {
            if (!showAvatar)
            {
                _avatarImage.sprite = FacebookFriendsAvatarController.DefaultAvatarIcon;
            }
            else if (data.Avatar != null)
            {
                _avatarImage.sprite = data.Avatar;
            }
            else
            {
                _avatarImage.sprite = FacebookFriendsAvatarController.DefaultAvatarIcon;
            }

            _nameText.text = data.Name;
            _scoreText.text = data.Score.ToString("n0", CultureInfo.InvariantCulture);
            _rankText.text = data.Rank.ToString("n0", CultureInfo.InvariantCulture);

            gameObject.SetActive(true);

            // Don't remove this!
            // If you remove this, you get random Leaderboard Jump Bug
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rankText.transform.parent as RectTransform);
            IsActive = true;
        }

        public void SetAvatar(Texture2D avatar)
        {
            // Wraps the whole texture in a new sprite with a centered pivot and 100 pixels per
            // unit. The avatar must not be null, because its width and height are read.
            _avatarImage.sprite = Sprite.Create(avatar, new Rect(0, 0, avatar.width, avatar.height), Vector2.one * 0.5f, 100);
        }

        public void Deactivate()
        {
            IsActive = false;
            // Resetting the sprite here drops any avatar that SetAvatar placed before the row is
            // shown again.
            _avatarImage.sprite = FacebookFriendsAvatarController.DefaultAvatarIcon;
            this.gameObject.SetActive(false);
        }
    }
}
