/*
 * A level manager that lets the faller's liquid play out before the round finishes. When no bomb
 * or ad bomb is active in the scene, it pops the first liquid extension found on a faller block.
 * It then waits until the injected Liquid is inactive and hands over to the base LevelComplete.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Bombs;
using Assets.Scripts.Game.Models.Liquids;
using Assets.Scripts.Game.Views.Bombs;
using Assets.Scripts.Helpers.Audio;
using UnityEngine;
using Zenject;
using System.Collections.Generic;

namespace Assets.Scripts.Game.Models.Levels.Types
{
	public class LiquidSpawningLevelManager : BombSpawningLevelManager
	{
		private Liquid _liquid;


		[Inject]
		public void Initialize(Liquid liquid)
		{
			_liquid = liquid;
		}

		public override IEnumerator LevelComplete(Action<bool> successCallback)
		{
			var liquidBlockExtension = Faller.Blocks.Select(b => b.Block.BlockExtension as LiquidBlockExtension)
				.FirstOrDefault(be => be != null);

			if (liquidBlockExtension != null)
			{
				// All BombView and InGameAdBomb objects in the scene are searched; one active
				// instance of either skips the pop.
				var activeBombs = FindObjectsOfType<BombView>().Where(x => x.IsActive).ToList();
				var activeAdBombs = FindObjectsOfType<InGameAdBomb>().Where(x => x.Active).ToList();
				Debug.Log(activeBombs.Count + " : " + activeAdBombs.Count);
				if (activeBombs.Count == 0 && activeAdBombs.Count == 0)
				{
					liquidBlockExtension.Pop();
				}
				
			}
			
			// This wait runs whether or not a pop happened, so an already active liquid still
			// delays the round's end.
			yield return new WaitUntil(() => !_liquid.Active);
			
			yield return base.LevelComplete(successCallback);
		}
	}
}
