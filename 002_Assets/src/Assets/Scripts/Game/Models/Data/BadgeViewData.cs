/*
 * Holds the badge sprites and the highest badge the player has looked at. That value is persisted
 * in ObscuredPrefs and each change is announced through OnCheckedBadgeChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CodeStage.AntiCheat.ObscuredTypes;
using Assets.Scripts.Helpers.Util;
using Assets.Scripts.Helpers.Request.Server;
using Spine.Unity;
using UnityEngine;
using Util = Assets.Scripts.Helpers.Util.Util;

namespace Assets.Scripts.Game.Models.Data
{
	public class BadgeViewData
	{
		private const string LastCheckedBadgePref = "LastCheckedBadge";
		private readonly GameData _gameData;
		private readonly ReadOnlyCollection<Sprite> _badgeSprites;
		private int _lastCheckedBadge;

		public event Action<int> OnCheckedBadgeChanged;

		public int LastCheckedBadge
		{
			get { return _lastCheckedBadge; }
			set
			{
				// The value is capped at GameData.Badge: with badge 3, setting 5 stores 3. Saving
				// and the event happen only when the capped value differs from the current one.
				var clampedValue = Mathf.Min(_gameData.Badge, value);
				if (LastCheckedBadge == clampedValue)
				{
					return;
				}
				_lastCheckedBadge = clampedValue;
				ObscuredPrefs.SetInt(LastCheckedBadgePref, LastCheckedBadge);
				OnCheckedBadgeChanged.SafeInvoke(LastCheckedBadge);
			}
		}

		public BadgeViewData(IList<Sprite> badges, GameData gameData)
		{
			_gameData = gameData;
			_badgeSprites = new ReadOnlyCollection<Sprite>(badges);
			LastCheckedBadge = ObscuredPrefs.GetInt(LastCheckedBadgePref);
		}
		public Sprite GetBadgeSprite(int badge)
		{
			// Out-of-range badges map to the nearest sprite: with four sprites, 7 gives index 3
			// and -1 gives 0.
			return _badgeSprites[Mathf.Clamp(badge, 0, _badgeSprites.Count - 1)];
		}
	}
}
