using UniRx;

namespace Assets.Scripts.Game.Models.Data
{
    /// <summary>
    /// Holds the currently shown screen
    /// </summary>
    public class ScreenData
    {
        public ReactiveProperty<ScreenType> Screen { get; private set; }
        
        public ScreenData()
        {
            // Starts at None until a screen is assigned.
            Screen = new ReactiveProperty<ScreenType>(ScreenType.None);
        }
    }
}
