/*
 * Shows or hides its own GameObject on request.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Views.UI.GameUI
{
    public class ThanksForWatchingView : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
