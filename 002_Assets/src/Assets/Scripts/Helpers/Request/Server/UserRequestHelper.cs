/*
 * Builds and sends POST requests for user account actions: existence check, registration, login,
 * data sync, profile, rename, deletion, Facebook account merge and purchase validation. Each
 * method creates a CreaHttpRequest for an endpoint from ConnectionController, adds form fields,
 * and passes actionToInvoke through as the response callback. Requests after login carry the
 * x-access-token header from PliqUtils.GetServerToken, while existence check, both registrations,
 * login and delete by user id send no token.
 */
using System;
using UnityEngine;
using Assets.Scripts.Helpers.Utility;
using LitJson;
using BestHTTP;
using Assets.Scripts.Data;
using Assets.Extensions;
using Assets.Scripts.Helpers.Request.Common;

namespace Assets.Scripts.Helpers.Request.Server
{
	public static class UserRequestHelper
	{
		public static void CheckUserExist(string deviceUniqueId, OnRequestFinishedDelegate actionToInvoke = null)
		{
			CreaHttpRequest httpRequest = new CreaHttpRequest(new Uri(ConnectionController.CheckUserExist), HTTPMethods.Post, actionToInvoke);
			httpRequest.AddField("deviceUniqueId", deviceUniqueId);
			httpRequest.SendRequest();
		}

		public static void RegisterUser(string deviceUniqueId, string userName = "", OnRequestFinishedDelegate actionToInvoke = null)
		{
			CreaHttpRequest httpRequest = new CreaHttpRequest(new Uri(ConnectionController.RegisterUser), HTTPMethods.Post, actionToInvoke);
			httpRequest.AddField("deviceUniqueId", deviceUniqueId);

			// An empty or null userName leaves the field out entirely rather than sending an empty
			// value.
			if (!string.IsNullOrEmpty(userName))
				httpRequest.AddField("userName", userName);

			httpRequest.SendRequest();
		}

		public static void RegisterUserWithFacebook(string deviceUniqueId, string facebookUserId, string userName = "", OnRequestFinishedDelegate actionToInvoke = null)
		{
			CreaHttpRequest httpRequest = new CreaHttpRequest(new Uri(ConnectionController.RegisterUserWithFacebook), HTTPMethods.Post, actionToInvoke);
			httpRequest.AddField("deviceUniqueId", deviceUniqueId);
			httpRequest.AddField("facebookUserId", facebookUserId);

			if (!string.IsNullOrEmpty(userName))
				httpRequest.AddField("userName", userName);

			httpRequest.SendRequest();
		}

		public static void LoginUser(string userId, string deviceUniqueId, bool forceToGet = false, OnRequestFinishedDelegate actionToInvoke = null)
		{
			CreaHttpRequest httpRequest = new CreaHttpRequest(new Uri(ConnectionController.LoginUser), HTTPMethods.Post, actionToInvoke);
			httpRequest.AddField("userId", userId);
			httpRequest.AddField("deviceUniqueId", deviceUniqueId);
			// The flag is sent as the text "1" or "0".
			httpRequest.AddField("forceToGet", forceToGet ? "1" : "0");
			httpRequest.SendRequest();
		}

		public static void SyncUserData(UserData userData, OnRequestFinishedDelegate actionToInvoke = null)
		{
			CreaHttpRequest httpRequest = new CreaHttpRequest(new Uri(ConnectionController.SyncUserData), HTTPMethods.Post, actionToInvoke);
			httpRequest.AddHeader("x-access-token", PliqUtils.GetServerToken());

			// The whole UserData object, nested progress, currency and purchase objects included,
			// is serialized into one JSON string and sent as a single form field.
			string jsonStr = JsonMapper.ToJson(userData);

			httpRequest.AddField("userData", jsonStr);

			httpRequest.SendRequest();
		}

		public static void GetUserProfile(string userId, OnRequestFinishedDelegate actionToInvoke = null)
		{
			CreaHttpRequest httpRequest = new CreaHttpRequest(new Uri(ConnectionController.GetUserProfile), HTTPMethods.Post, actionToInvoke);
			httpRequest.AddHeader("x-access-token", PliqUtils.GetServerToken());

			httpRequest.AddField("userId", userId);

			httpRequest.SendRequest();
		}

		public static void UpdateUserName(string newUserName, OnRequestFinishedDelegate actionToInvoke = null)
		{
			CreaHttpRequest httpRequest = new CreaHttpRequest(new Uri(ConnectionController.UpdateUserName), HTTPMethods.Post, actionToInvoke);
			httpRequest.AddHeader("x-access-token", PliqUtils.GetServerToken());

			httpRequest.AddField("newUserName", newUserName);

			httpRequest.SendRequest();
		}

		public static void DeleteUser(OnRequestFinishedDelegate actionToInvoke = null)
		{
			CreaHttpRequest httpRequest = new CreaHttpRequest(new Uri(ConnectionController.DeleteUser), HTTPMethods.Post, actionToInvoke);
			httpRequest.AddHeader("x-access-token", PliqUtils.GetServerToken());
			httpRequest.SendRequest();

			// Cookies are cleared directly after SendRequest, in this same call rather than in the
			// response callback.
			httpRequest.RemoveAllCookies();
		}

		/// <summary>
		/// This overload names the user by an explicit userId field, calls the DeleteByUserId
		/// endpoint and sends no token header.
		/// </summary>
		public static void DeleteUser(string userId, OnRequestFinishedDelegate actionToInvoke = null)
		{
			var httpRequest = new CreaHttpRequest(new Uri(ConnectionController.DeleteByUserId), HTTPMethods.Post, actionToInvoke);
			httpRequest.AddField("userId", userId);
			httpRequest.SendRequest();

			httpRequest.RemoveAllCookies();
		}

		public static void FacebookOverride(string userId, string facebookUserId, string highScore, string starCount, string facebookAvatarUrl, string email, OnRequestFinishedDelegate actionToInvoke = null)
		{
			CreaHttpRequest httpRequest = new CreaHttpRequest(new Uri(ConnectionController.FacebookOverride), HTTPMethods.Post, actionToInvoke);
			httpRequest.AddHeader("x-access-token", PliqUtils.GetServerToken());

			httpRequest.AddField("userId", userId);
			// The device id comes from PliqUtils.GetDeviceUniqueID rather than from a parameter;
			// highScore and starCount arrive already as strings.
			httpRequest.AddField("deviceId", PliqUtils.GetDeviceUniqueID());
			httpRequest.AddField("facebookUserId", facebookUserId);
			httpRequest.AddField("highScore", highScore);
			httpRequest.AddField("starCount", starCount);
			httpRequest.AddField("facebookAvatarUrl", facebookAvatarUrl);
			httpRequest.AddField("userEmail", email);

			httpRequest.SendRequest();
			httpRequest.RemoveAllCookies();
		}

		public static void PaymentValidation(
			string productType, 
			string isoCurrencyCode, 
			string localizedTitle, 
			string localizedDescription, 
			string localizedPriceString, 
			string transactionId,
			string receiptData,			
			OnRequestFinishedDelegate actionToInvoke = null)
		{
			var httpRequest = new CreaHttpRequest(new Uri(ConnectionController.PurchasePackUnity), HTTPMethods.Post, actionToInvoke);
			httpRequest.AddHeader("x-access-token", PliqUtils.GetServerToken());

			// productId is the same fixed value on every call, so the product is described by
			// productType, the localized texts, the transaction id and the receipt.
			httpRequest.AddField("productId", "com.raldadex.pliq");

			httpRequest.AddField("productType", productType);
			httpRequest.AddField("isoCurrencyCode", isoCurrencyCode);
			httpRequest.AddField("localizedTitle", localizedTitle);
			httpRequest.AddField("localizedDescription", localizedDescription);
			httpRequest.AddField("localizedPriceString", localizedPriceString);
			httpRequest.AddField("transactionId", transactionId);
			httpRequest.AddField("receiptData", receiptData);

			httpRequest.SendRequest();
		}
	}
}
