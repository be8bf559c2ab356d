using Assets.Scripts.Helpers.UI;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    /// <summary>
    /// Shown after the ad removal was bought (term Payment_Success).
    /// </summary>
    public class PaymentSuccessPopup : Popup
    {
        public void CloseClicked()
        {
            Hide();
        }
    }
}
