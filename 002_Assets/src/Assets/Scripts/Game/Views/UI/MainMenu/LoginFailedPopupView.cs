using Assets.Scripts.Helpers.UI;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    /// <summary>
    /// Tells the player that the Facebook login failed (term Game_LoginFail).
    /// </summary>
    public class LoginFailedPopupView : Popup
    {
        public void CloseClicked()
        {
            Hide();
        }
    }
}
