/*
 * Shows a ranking list as pooled row views while a game is in progress. One frame after injection
 * it requests a ranking from RankingManager: global or Facebook when logged in, depending on
 * whether any friends play, and local otherwise. LeaderboardContentCallback then lays the rows
 * out, cloning SampleElement only when no inactive row is free. If the player is absent from the
 * list, it adds a synthetic entry for them first and shifts later ranks. _lastRankingList keeps
 * the list last shown, so ReOrderRankingList can raise the player's score mid-game and redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Dto;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.Utility;
using Assets.Scripts.Social;
using UniRx;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.GameUI
{
    public class InGameLeaderboardView : MonoBehaviour
    {
        /// <summary>
        /// Row tint palette; entries are drawn from a working copy and the copy is refilled once it
        /// is used up.
        /// </summary>
        private readonly Color[] CirculatedColors =
        {
            new Color(255/255f, 38/ 255f, 128/ 255f),
            new Color(8/ 255f, 215/ 255f, 70/ 255f),
            new Color(194/ 255f, 0     , 249/ 255f),
            new Color(46/ 255f , 187/ 255f, 254/ 255f),
            new Color(255/ 255f, 79/ 255f , 33/ 255f),
            new Color(204/ 255f, 102/ 255f, 255/ 255f),
            new Color(54/ 255f , 200/ 255f, 165/ 255f)
        };

        /// <summary>
        /// Every row ever created; none are destroyed, and rows are reused by hiding all of them
        /// and taking inactive ones first.
        /// </summary>
        private List<InGameLeaderboardElementView> _leaderBoardElementPoolSystem;
        
        public InGameLeaderboardElementView SampleElement;

        private RankingManager _rankingManager;
        private SocialController _socialController;
        private UserDataManager _userDataManager;
        private BadgeViewData _badgeViewData;
        private GameData _gameData;
        private FacebookFriendsAvatarController _facebookAvatarController;

        [SerializeField]
        private RectTransform _playerBorder;

        private List<Ranking> _lastRankingList;

        [Inject]
        public void Initialize(RankingManager rankingManager, SocialController socialController, UserDataManager userDataManager, BadgeViewData badgeViewData, GameData gameData, FacebookFriendsAvatarController facebookAvatarController)
        {
            _leaderBoardElementPoolSystem = new List<InGameLeaderboardElementView>();
            _facebookAvatarController = facebookAvatarController;
            _gameData = gameData;
            _rankingManager = rankingManager;
            _socialController = socialController;
            _userDataManager = userDataManager;
            _badgeViewData = badgeViewData;

            // Deferred by one frame and tied to this GameObject's lifetime through AddTo, so the
            // request is dropped if the view is destroyed first.
            Observable.NextFrame().Subscribe(unit =>
            {
                if (_socialController.IsLoggedIn)
                {
                    if (_socialController.FacebookFriendsWhoPlayGameList.Count == 0)
                        _rankingManager.GetGlobalRanking(LeaderboardContentCallback);
                    else
                        _rankingManager.GetFacebookRanking(LeaderboardContentCallback);
                }
                else
                {
                    _rankingManager.GetLocalRanking(LeaderboardContentCallback);

                }
            }).AddTo(gameObject);
        }

        /// <summary>
        /// All three ranking requests and ReOrderRankingList land here; the type and success
        /// arguments are not read, only a null list aborts.
        /// </summary>
        private void LeaderboardContentCallback(RankingTypes type, bool success, List<Ranking> ranking)
        {
            if (ranking == null) return;

            _lastRankingList = ranking;
            var colors = new List<Color>(CirculatedColors.Length);
            colors.AddRange(CirculatedColors);

            foreach (var element in _leaderBoardElementPoolSystem)
            {
                // Hides every pooled row before redrawing, so rows left over from a longer
                // previous list do not stay visible.
                element.Deactivate();
            }

            // Player missing from the server list: build their entry from the best score known on
            // this device.
            if (ranking.FirstOrDefault(x => x.userId == _userDataManager.UserData.userId) == null)
            {
                var allTimeHigh = _userDataManager.UserData.userProgress.highScore;
                // Takes the larger of the current run's score and the stored classic high score
                // for this difficulty, then compares that with the profile high score; for example
                // 1200, 900 and 1000 give 1200.
                var currentGameScore = _gameData.ClassicScore.Value > _gameData.ClassicHighScores[_gameData.Difficulty]
                    ? _gameData.ClassicScore.Value
                    : _gameData.ClassicHighScores[_gameData.Difficulty];
                allTimeHigh = allTimeHigh > (int)currentGameScore ? allTimeHigh : (int)currentGameScore;

                var userRanking = new Ranking(_userDataManager.UserData.userId, "-1", _userDataManager.UserData.userName, _userDataManager.UserData.userCountryCode, allTimeHigh, 0, _gameData.StarCount.Value, "");
                // Adds to the caller's list object before reassigning, so _lastRankingList also
                // contains the player entry.
                ranking.Add(userRanking);
                ranking = ranking.OrderByDescending(x => x.generalScore).ToList();
                // Rank is first set to the zero-based index, and the loop starting at that index
                // also increments the player. For scores 100, 80, 50 ranked 1–3 with the player at
                // 90, the player becomes 2, and 80 and 50 become 3 and 4.
                userRanking.rank = ranking.IndexOf(userRanking);
                for (int i = userRanking.rank; i < ranking.Count; i++)
                {
                    ranking[i].rank++;
                }
            }

            foreach (var keyValuePair in ranking)
            {
                // Entries with rank 0 or no user name get no row.
                if (keyValuePair.rank == 0)
                    continue;

                if (string.IsNullOrEmpty(keyValuePair.userName))
                    continue;

                // An empty Facebook id is passed when the entry has none; a null result falls back
                // to the shared default icon.
                var sprite = _facebookAvatarController.GetUserAvatar(string.IsNullOrEmpty(keyValuePair.facebookId) ? "" : keyValuePair.facebookId);
                if (sprite == null)
                    sprite = FacebookFriendsAvatarController.DefaultAvatarIcon;


                // Refill after seven rows, so the eighth and later rows still get a tint.
                if (colors.Count == 0)
                {
                    colors = new List<Color>(CirculatedColors.Length);
                    colors.AddRange(CirculatedColors);
                }

                var badge = GameRules.CalculateBadge(keyValuePair.starCount);
                // Badge level 0 is shown with the level‑1 badge sprite.
                badge = badge == 0 ? 1 : badge;
                var badgeSprite = _badgeViewData.GetBadgeSprite(badge);
                var element = _leaderBoardElementPoolSystem.FirstOrDefault(x => !x.IsActive);

                // Without a template no row can be cloned, so entries are skipped even if pooled
                // rows are free.
                if(SampleElement == null)
                    continue;

                if (element == null)
                {
                    // The clone goes under the template's parent, so it joins the same layout.
                    element = Instantiate(SampleElement, SampleElement.transform.parent, false);
                    element.Set(sprite, badgeSprite, keyValuePair.userName, keyValuePair.generalScore, keyValuePair.rank, colors.RandomElementRemove(), keyValuePair.userId, true);
                    _leaderBoardElementPoolSystem.Add(element);
                    element.Activate();
                }
                else
                {
                    element.Set(sprite, badgeSprite, keyValuePair.userName, keyValuePair.generalScore, keyValuePair.rank, colors.RandomElementRemove(), keyValuePair.userId, true);
                    element.Activate();
                }

                // The player's row gets their own profile picture if one is loaded. The border is
                // moved into the row as its first child, so it is drawn behind the row's other
                // children and centred on it.
                if (keyValuePair.userId == _userDataManager.UserData.userId)
                {
                    var fbProfileImageTexture = _socialController.ProfileImageTexture;
                    if (fbProfileImageTexture != null)
                    {
                        element.SetAvatar(fbProfileImageTexture);
                    }
                    _playerBorder.gameObject.SetActive(true);
                    _playerBorder.SetParent(element.transform);
                    _playerBorder.SetSiblingIndex(0);
                    _playerBorder.anchoredPosition3D = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// Call when the classic score changes. It only acts after a list has been shown that
        /// contains the player, and only when the score has grown past their entry.
        /// </summary>
        public void ReOrderRankingList()
        {
            if (_lastRankingList == null)
                return;

            var userRanking = _lastRankingList.FirstOrDefault(x => x.userId == _userDataManager.UserData.userId);
            if (userRanking == null)
                return;

            if (_gameData.ClassicScore.Value > userRanking.generalScore)
            {
                var prevRank = userRanking.rank;
                userRanking.generalScore = (int)_gameData.ClassicScore.Value;
                var list = _lastRankingList.OrderByDescending(x => x.generalScore).ToList();
                var actualIndex = list.IndexOf(userRanking);
                // A new rank is computed only when the position moved; the list is redrawn either
                // way, so the new score shows.
                if (actualIndex + 1 != prevRank)
                {
                    userRanking.rank = actualIndex + 1;

                    // Only the players the player passed move down one place.
                    for (int i = actualIndex + 1; i < list.Count; i++)
                    {
                        // Example: old rank 5 and new index 2 give new rank 3; entries after it
                        // ranked 3 and 4 become 4 and 5, and those ranked 6 and below keep their
                        // rank.
                        if (list[i].rank < prevRank)
                            list[i].rank++;
                    }

                }
                LeaderboardContentCallback(_socialController.IsLoggedIn ? RankingTypes.GlobalFacebook : RankingTypes.Local, true, list);
            }
        }
    }
}
