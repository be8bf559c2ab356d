/*
 * Base class for level views. Zenject injects the shared block view data, and the same call looks
 * up the LevelManager that RequireComponent keeps on this GameObject, so subclasses can use both.
 */
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Game.Views.Levels
{
    [RequireComponent(typeof(LevelManager))]
    public abstract class LevelView : MonoBehaviour
    {
        protected LevelManager LevelManager { get; private set; }
        protected BlockViewData BlockViewData { get; private set; }

        [Inject]
        public void Initialize(BlockViewData blockViewData)
        {
            BlockViewData = blockViewData;
            LevelManager = GetComponent<LevelManager>();
        }
    }
}
