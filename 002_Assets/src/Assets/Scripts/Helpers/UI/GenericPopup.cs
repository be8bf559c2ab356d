/*
 * Keeps Popup's show and hide as they are and adds a nested ButtonData type.
 */
namespace Assets.Scripts.Helpers.UI
{
    public class GenericPopup : Popup
    {
        public class ButtonData
        {
        }
    }
}
