/*
 * Message that carries a ranking list whose users' avatars are to be downloaded and cached.
 */
using System.Collections.Generic;

using Assets.Scripts.Data.Dto;

namespace Assets.Scripts.Social
{
    public class DownloadAvatars : CustomEvent
    {
        /// <summary>
        /// Ranking List
        /// </summary>
        public List<Ranking> RankingList;
    }
}
