/*
 * Keeps a map from Facebook id to avatar sprite, filled by coroutines that download images from
 * URLs. Ranking users arrive in DownloadAvatars messages on the UniRx MessageBroker, and friends
 * come from SocialController's friend list. OnInitialize, called through Zenject injection, must
 * run first because it creates the map. GetUserAvatar reads the map and falls back to the shared
 * default icon.
 */
using System.Collections;
using System.Collections.Generic;


using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zenject;

using UniRx;
using Assets.Scripts.Data.Dto;

namespace Assets.Scripts.Social
{
    public class FacebookFriendsAvatarController : MonoBehaviour
    {
        [SerializeField] private Sprite _defaultAvatarIcon;

        private SocialController _socialController;

        /// <summary>
        /// Set from _defaultAvatarIcon at injection; because it is static, every instance shares it
        /// and the last one injected decides its value.
        /// </summary>
        public static Sprite DefaultAvatarIcon;
        private Dictionary<string, Sprite> _facebookUsersAvatars;

        [Inject]
        public void OnInitialize(SocialController socialController)
        {
            this._facebookUsersAvatars = new Dictionary<string, Sprite>();
            this._socialController = socialController;

            DefaultAvatarIcon = this._defaultAvatarIcon;

            // Each DownloadAvatars message published starts downloads for the users in its
            // RankingList.
            MessageBroker.Default.Receive<DownloadAvatars>().Subscribe(x =>
            {
                this.DownloadUserAvatars(x.RankingList);
            });
        }

        /// <summary>
        /// Downloads only for friends with a picture URL and no texture in
        /// SocialController.FriendsAvatars, but the sprite is stored in this controller's map, not
        /// in FriendsAvatars.
        /// </summary>
        public void GetAllFriendsAvatar()
        {
            Dictionary<string, FacebookFriendData> friends = _socialController.FacebookFriendsWhoPlayGameList;
            Dictionary<string, Texture2D> avatars = _socialController.FriendsAvatars;
            Debug.Log("Facebook Friends List Count => " + friends.Count);
            Debug.Log("Facebook Avatars List Count => " + avatars.Count);

            foreach (KeyValuePair<string, FacebookFriendData> friendKeyValue in friends)
            {
                string key = friendKeyValue.Key;
                string avatarUrl = friendKeyValue.Value.ProfilePictureUrl;

                Texture2D avatar = avatars.ContainsKey(key) ? avatars[key] : null;

                if (!string.IsNullOrEmpty(avatarUrl) && avatar == null)
                {
                    StartCoroutine(DownloadFriendsAvatar(key, avatarUrl));
                }
            }
        }

        /// <summary>
        /// Returns the default icon both for unknown ids and for ids mapped to null, so callers get
        /// it while a download is pending or after one failed.
        /// </summary>
        public Sprite GetUserAvatar(string facebookId)
        {
            if (!this._facebookUsersAvatars.ContainsKey(facebookId))
            {
                return DefaultAvatarIcon;
            }
            else
            {
                if (this._facebookUsersAvatars[facebookId] != null)
                {
                    return this._facebookUsersAvatars[facebookId];
                }
                else
                {
                    return DefaultAvatarIcon;
                }
            }
        }

        public void DownloadUserAvatars(List<Ranking> ranking)
        {
            if (ranking == null)
            {
                Debug.Log("[DownloadRankingAvatars] Ranking List is null!");
                return;
            }
            else
            {
                Debug.Log("[DownloadRankingAvatars] Downloading Ranking Avatars - Count => " + ranking.Count);
            }

            foreach (Ranking user in ranking)
            {
                // An id becomes a key only after a successful download, so a user still
                // downloading or whose download failed passes this check again and starts another
                // request; the coroutine's overwrite branch absorbs the later arrival.
                if (!string.IsNullOrEmpty(user.facebookAvatarUrl) && !this._facebookUsersAvatars.ContainsKey(user.facebookId))
                {
                    StartCoroutine(DownloadUserAvatar(user.facebookId, user.facebookAvatarUrl));
                }
            }
        }

        private IEnumerator DownloadUserAvatar(string userId, string avatarUrl)
        {
            WWW avatarRequest = new WWW(avatarUrl);
            yield return avatarRequest;

            Texture2D avatarTexture = avatarRequest.texture;
            // On an error or a missing texture nothing is stored, so GetUserAvatar keeps returning
            // the default and a later call can retry.
            if (string.IsNullOrEmpty(avatarRequest.error) && avatarTexture != null)
            {
                // The sprite covers the whole texture with a centred pivot at 100 pixels per unit,
                // so a 250x250 image spans 2.5 by 2.5 units.
                Sprite avatarSprite = Sprite.Create(avatarTexture,
                new Rect(0, 0, avatarTexture.width, avatarTexture.height),
                new Vector2(0.5f, 0.5f),
                100.0f);

                if (!this._facebookUsersAvatars.ContainsKey(userId))
                {
                    this._facebookUsersAvatars.Add(userId, avatarSprite);
                }
                else
                {
                    this._facebookUsersAvatars[userId] = avatarSprite;
                }
            }

            // Runs on both the success and failure paths, after any sprite has been made from the
            // texture.
            avatarRequest.Dispose();
        }

        /// <summary>
        /// Same steps as DownloadUserAvatar, writing into the same map, so GetUserAvatar serves
        /// friends and ranking users alike.
        /// </summary>
        private IEnumerator DownloadFriendsAvatar(string userId, string avatarUrl)
        {
            WWW avatarRequest = new WWW(avatarUrl);
            yield return avatarRequest;

            Texture2D avatarTexture = avatarRequest.texture;
            if (string.IsNullOrEmpty(avatarRequest.error) && avatarTexture != null)
            {
                Sprite avatarSprite = Sprite.Create(avatarTexture,
                new Rect(0, 0, avatarTexture.width, avatarTexture.height),
                new Vector2(0.5f, 0.5f),
                100.0f);

                if (!this._facebookUsersAvatars.ContainsKey(userId))
                {
                    this._facebookUsersAvatars.Add(userId, avatarSprite);
                }
                else
                {
                    this._facebookUsersAvatars[userId] = avatarSprite;
                }
            }

            avatarRequest.Dispose();
        }
    }
}
