using Assets.Scripts.Helpers.UI;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    /// <summary>
    /// Shown when buying the ad removal failed (term Payment_Failed).
    /// </summary>
    public class PaymentFailedPopup : Popup
    {
        public void CloseClicked()
        {
            Hide();
        }
    }
}
