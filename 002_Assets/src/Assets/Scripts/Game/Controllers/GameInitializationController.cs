/*
 * On Awake, caps frame rate at 60 and sets DOTween capacity to 500 tweeners and 50 sequences.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Game.Controllers
{
    public class GameInitializationController : MonoBehaviour
    {
        private void Awake()
        {
            Application.targetFrameRate = 60;

            DOTween.Init();
            DOTween.SetTweensCapacity(500, 50);
        }
    }
}
