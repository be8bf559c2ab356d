/*
 * A popup whose close button hides it and then raises OnClose, so listeners can continue their own
 * flow.
 */
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Helpers.Util;
using System;
using UnityEngine;

namespace Assets.Scripts.Game.Views.UI.General
{
    public class NoInternetPopupView : Popup
    {
        public event Action OnClose;

        public void CloseClicked()
        {
            Hide();
            OnClose.SafeInvoke();
        }
    }
}
