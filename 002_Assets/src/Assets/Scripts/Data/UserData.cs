/*
 * Holds one player's identity, reward and sync times, currency, progress and purchase as a single
 * object graph. UserRequestHelper.SyncUserData turns the whole object into JSON with LitJson, so
 * its public members, nested objects included, shape what the server receives.
 */
using System;
using BestHTTP;
using UnityEngine;
using Assets.Scripts.Data;

namespace Assets.Scripts.Data
{
	public class UserData
	{
		/// <summary>
		/// The constructor creates only userProgress; userCurrency and purchasedProducts start
		/// null, so code that reads them must check for null or assign them first.
		/// </summary>
		public UserData()
		{
			if (userProgress == null)
			{
				userProgress = new UserProgress();
			}
		}

		#region Properties

		public string userId { get; set; }
		public string facebookUserId { get; set; }
		public string userName { get; set; }
		public string userEmail { get; set; }
		public string facebookAvatarUrl { get; set; }
		public DateTime registrationDate { get; set; }
		public DateTime lastDailyRewardClaimDate { get; set; }
		public DateTime lastRewardedVideoWatchTime { get; set; }
		public DateTime lastLifeGainTime { get; set; }
		public DateTime lastSyncDate { get; set; }
		public int consecutiveDailyRewardClaimDay { get; set; }
		public string userCountryCode { get; set; }

		public UserCurrency userCurrency { get; set; }
		public UserProgress userProgress { get; set; }
		public PurchasedProducts purchasedProducts { get; set; }

		#endregion

		public bool IsFirstFacebookLogin;
		public bool IsAcceptUserAgreement;
		public bool IsFacebookGenericPopupShowed;

		#region Inner Classes

		public class UserCurrency
		{
			public int star { get; set; }
		}

		public class UserProgress
		{
			public int highScore { get; set; }
			public int starCount { get; set; }
			public bool tutorialCompleted { get; set; }
			public int badgeCount { get; set; }
		}

		/// <summary>
		/// Holds one product id and its purchase date, not a collection.
		/// </summary>
		public class PurchasedProducts
		{
			public string productId { get; set; }
			public DateTime purchaseDate { get; set; }
		}

		#endregion
	}
}
