/*
 * One row of the in-game leaderboard. Set fills the avatar, badge, name, score, rank, border
 * colour, user id and separator. Activate and Deactivate toggle the row and keep IsActive
 * matching, and SetAvatar can swap in a downloaded picture later.
 */
using System.Globalization;
using Assets.Scripts.Social;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Views.UI.GameUI
{
    public class InGameLeaderboardElementView : MonoBehaviour
    {
        [SerializeField]
        private Graphic[] _coloredGraphics;

        [SerializeField]
        private Image _avatarImage;
        [SerializeField]
        private Image _badgeImage;
        [SerializeField]
        private Text _nameText;
        [SerializeField]
        private TextMeshProUGUI _scoreText;
        [SerializeField]
        private TextMeshProUGUI _rankText;
        [SerializeField]
        private GameObject _separator;

        [HideInInspector]
        public bool IsActive;
        [HideInInspector]
        public string UserId;

        public void Set(Sprite avatar, Sprite badge, string displayName, long score, int rank, Color borderColor, string userId, bool showSeparator = true)
        {
            if (avatar != null)
            {
                _avatarImage.sprite = avatar;                                
            }
            else
            {
                // A null avatar falls back to the shared default icon.
                _avatarImage.sprite = FacebookFriendsAvatarController.DefaultAvatarIcon;
            }

            _badgeImage.sprite = badge;
            _nameText.text = displayName;
            // Invariant "n0" formats 1234567 as "1,234,567".
            _scoreText.text = score.ToString("n0", CultureInfo.InvariantCulture);
            _rankText.text = rank.ToString();
            UserId = userId;
            
            // The border colour tints the Image on the AvatarHolder child, found by name.
            transform
                .Find("AvatarHolder")
                .GetComponent<Image>()
                .color = borderColor;
                
            SetSeparatorVisible(showSeparator);
        }

        public void SetSeparatorVisible(bool b)
        {
            _separator.SetActive(b);
        }

        public void Activate()
        {
            IsActive = true;
            this.gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            IsActive = false;
            // Resetting the avatar keeps a reused row from showing the previous user's picture.
            _avatarImage.sprite = FacebookFriendsAvatarController.DefaultAvatarIcon;
            this.gameObject.SetActive(false);
        }

        public void SetAvatar(Texture2D avatar)
        {
            // Wraps the whole texture in a new sprite with a centred pivot on each call.
            _avatarImage.sprite = Sprite.Create(avatar, new Rect(0, 0, avatar.width, avatar.height), new Vector2(0.5f, 0.5f));
        }
    }
}
