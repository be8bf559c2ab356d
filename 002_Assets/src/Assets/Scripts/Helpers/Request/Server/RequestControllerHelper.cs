/*
 * Downloads JSON text files and textures with UnityWebRequest inside coroutines that run on the
 * singleton instance, and reports each result through a callback. A file download retries after a
 * failure or an empty body, up to three attempts in total, counted in one field that
 * StartDownloadFile resets. A picture download makes a single attempt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Helpers.Utility;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Helpers.Request.Common;
using Assets.Extensions;
using BestHTTP;
using LitJson;
using Assets.Scripts.Data;
using UnityEngine.UI;

namespace Assets.Scripts.Helpers.Request.Server
{
	public class RequestControllerHelper : MonoSingleton<RequestControllerHelper>
	{
		private const int TotalTryCount = 3;
		/// <summary>
		/// Attempts left for a file download; this one field is shared by every running file
		/// download on the instance.
		/// </summary>
		private int _currentTryCount;

		public void StartDownloadFile(string serverUrl, string fileName, Action<string, string> complationHandler)
		{
			RequestControllerHelper.Instance._currentTryCount = TotalTryCount;
			RequestControllerHelper.Instance.StartCoroutine(RequestControllerHelper.Instance.DownloadFile(serverUrl, fileName, complationHandler));
		}

		private IEnumerator DownloadFile(string serverUrl, string fileName, Action<string, string> complationHandler)
		{
			// Example: serverUrl "base" and fileName "levels" give "base/levels.json".
			var url = string.Format("{0}/{1}.json", serverUrl, fileName);
			using (UnityWebRequest www = UnityWebRequest.Get(url))
			{
				yield return www.SendWebRequest();

				// A network or HTTP error is turned into an empty string, so errors and empty
				// bodies take the same retry path.
				var text = www.isNetworkError || www.isHttpError ? string.Empty : www.downloadHandler.text;
				if (string.IsNullOrEmpty(text))
				{
					// With TotalTryCount 3, the first failure leaves 2 and retries, the second
					// leaves 1 and retries, and the third leaves 0 and falls through, so the
					// handler gets an empty string after three attempts.
					if (--RequestControllerHelper.Instance._currentTryCount > 0)
					{
						// A new coroutine takes over and this one stops, so the handler runs once,
						// from the last attempt.
						RequestControllerHelper.Instance.StartCoroutine(DownloadFile(serverUrl, fileName, complationHandler));
						yield break;
					}
				}

				complationHandler(fileName, text);
			}
		}

		public void StartDownloadPicture(string serverUrl, string fileUrl, string pictureExtension, Action<string, Texture2D, byte[]> complationHandler)
		{
			RequestControllerHelper.Instance.StartCoroutine(RequestControllerHelper.Instance.DownloadPicture(serverUrl, fileUrl, pictureExtension, complationHandler));
		}

		private IEnumerator DownloadPicture(string serverUrl, string fileUrl, string pictureExtension, Action<string, Texture2D, byte[]> complationHandler)
		{
			// Plain concatenation adds no separators, so serverUrl, fileUrl and pictureExtension
			// must carry their own slash and dot.
			var downloadUrl = string.Concat(serverUrl, fileUrl, pictureExtension);
			using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(downloadUrl))
			{
				yield return www.SendWebRequest();

				if (www.isNetworkError || www.isHttpError)
				{
					// On failure the handler still gets the extension as its first argument, with
					// a null texture and null bytes.
					complationHandler(pictureExtension, null, null);
					yield break;
				}

				complationHandler(pictureExtension, DownloadHandlerTexture.GetContent(www), www.downloadHandler.data);
			}
		}
	}
}
