using System.Collections.Generic;
using Assets.Scripts.Game.Views.UI.General;
using Assets.Scripts.Helpers.UI;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests
{
    /// <summary>Popups and the dimmer behind them: held per owner, closed once the hide has finished.</summary>
    public class PopupTests
    {
        [Fact]
        public void The_dimmer_stays_until_its_last_owner_lets_go_and_a_popup_reports_its_close_once_hidden()
        {
            EngineLoop.Reset();
            var dimmer = new GameObject("Dimmer", typeof(RectTransform)).AddComponent<Dimmer>();
            dimmer.gameObject.SetActive(false);
            var popupObject = new GameObject("Popup", typeof(RectTransform));
            popupObject.SetActive(false);
            var popup = popupObject.AddComponent<NoInternetPopupView>();
            var container = new DiContainer();
            container.BindInstance(dimmer);
            container.Inject(popup);

            var closed = new List<float>();
            popup.OnCloseComplete += () => closed.Add(Time.unscaledTime);
            popup.Show();
            dimmer.Dim(this, 0.1f);
            Assert.True(popup.gameObject.activeSelf);
            Assert.True(dimmer.gameObject.activeSelf);

            Time.timeScale = 0f;
            popup.Hide();
            EngineLoop.Step(1f / 60f);
            Assert.Empty(closed);
            for (var i = 0; i < 60; i++) EngineLoop.Step(1f / 60f);
            Assert.Single(closed);
            Assert.False(popup.gameObject.activeSelf);
            Assert.True(dimmer.gameObject.activeSelf);

            dimmer.Hide(this, 0.1f);
            for (var i = 0; i < 30; i++) EngineLoop.Step(1f / 60f);
            Assert.False(dimmer.gameObject.activeSelf);
            Assert.Single(closed);
        }
    }
}
