/*
 * Holds one ranking row of user identity, Facebook id and avatar URL, country code, score, stars
 * and rank as settable auto-properties.
 */
using UnityEngine;
using Assets.Scripts.Data;

namespace Assets.Scripts.Data.Dto
{
    public class Ranking
    {
		public string userId { get; set; }

		public string facebookId { get; set; }

		public string facebookAvatarUrl { get; set; }

		public string userName { get; set; }

		public string userCountryCode { get; set; }

		public int generalScore { get; set; }

		public int starCount { get; set; }

		public int rank { get; set; }

		public Ranking() { }

		/// <summary>
		/// Argument order differs from the properties: rank comes before starCount, and the avatar
		/// URL defaults to empty.
		/// </summary>
		public Ranking(string _userId, string _facebookId, string _userName, string _userCountryCode, int _generalScore, int _rank, int _starCount, string _facebookAvatarUrl = "")
		{
			userId= _userId;
			facebookId= _facebookId;
			userName= _userName;
			userCountryCode= _userCountryCode;
			generalScore= _generalScore;
			rank= _rank;
			starCount= _starCount;
			facebookAvatarUrl = _facebookAvatarUrl;
		}
	}
}
