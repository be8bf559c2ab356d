/*
 * Checks how the NoAds popup over the pause menu closes and how the dimmer behaves. Its close
 * event fires only after the hide has run, and it still runs while game time is stopped. The
 * single dimmer stays up as long as the pause menu is open and goes only when play resumes.
 */
using System.Linq;
using Assets.Scripts.Game.Views.UI.General;
using Assets.Scripts.Game.Views.UI.PauseMenu;
using Assets.Scripts.Helpers.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Popups and the dimmer behind them: held per popup, closed once the hide has finished, also while paused.</summary>
    public class PopupTests
    {
        [Fact]
        public void A_popup_over_the_pause_menu_closes_once_hidden_and_the_dimmer_stays_until_the_menu_goes_too()
        {
            var session = Play.StartGame();
            Assert.Null(session.Click("PauseButton"));
            var dimmer = Object.FindObjectsOfType<Dimmer>().Single();
            Assert.Null(session.Click("NoAdsButton"));
            var noAds = session.Find<NoAdsPopupView>();
            var closed = 0;
            // Counts close completions, so any second close event would show.
            noAds.OnCloseComplete += () => closed++;

            Assert.Null(session.Click("NoAdsCloseButton"));
            // Clicking close starts the hide but doesn't finish it.
            Assert.Equal(0, closed);
            session.Wait(1f);
            Assert.Equal(1, closed);
            Assert.False(noAds.gameObject.activeSelf);
            Assert.True(session.Find<PauseMenuView>().gameObject.activeSelf);
            // Closing the popup doesn't take the dimmer, which the pause menu still holds.
            Assert.True(dimmer.gameObject.activeSelf);

            Assert.Null(session.Click("ResumeButton"));
            session.Wait(1f);
            Assert.False(dimmer.gameObject.activeSelf);
            // The popup's close event didn't fire again when the menu closed.
            Assert.Equal(1, closed);
        }
    }
}
