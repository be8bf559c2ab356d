/*
 * Popup asking the player to accept the user agreement. On Start it opens if acceptance is not yet
 * stored and either the current or the previous scene is Common; otherwise the object deactivates
 * itself. Accepting stores 1 in the pref and starts the basic tutorial if it is not completed. It
 * then hides the popup and raises PrivacyPolicyAccepted with true.
 */
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Helpers.Util;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System;
using Zenject;

namespace Assets.Scripts.Game.Views.UI.MainMenu
{
    public class UserAgreementPopupView : Popup
    {
        public static event Action<bool> PrivacyPolicyAccepted;
        public const string UserAgreementAcceptedPref = "UserAgreementAccepted";
        SceneData _sceneData;
        protected override float FadeInDuration
        {
            get
            {
                return 0.9f;
            }
        }

        protected override float FadeOutDuration
        {
            get
            {
                return 0.7f;
            }
        }

        private Sequence _sequence;
        private TutorialData _tutorialData;

        [Inject]
        public void Initialize(SceneData sceneData,TutorialData tutorialData)
        {
            _sceneData = sceneData;
            _tutorialData = tutorialData;
            // The object is activated on injection because Unity runs Start only on active
            // objects, and Start decides whether to show or hide.
            gameObject.SetActive(true);
        }

        private void Start()
        {
            // Any stored value of 0 or below counts as not accepted, and the default 0 covers a
            // fresh install.
            if (ObscuredPrefs.GetInt(UserAgreementAcceptedPref, 0) <= 0)
            {
                if (_sceneData.CurrentScene.Equals(SceneType.Common) || _sceneData.PreviousScene.Equals(SceneType.Common))
                {
                    Show();
                    return;
                }
            }  
            gameObject.SetActive(false);
        }
        public void PrivacyPolicyButtonClicked()
        {
            UnityEngine.Application.OpenURL("https://raldadex.net/privacy-policy");
        }

        public void UserAgreementButtonClicked()
        {
            UnityEngine.Application.OpenURL("https://raldadex.net/user-agreement");
        }

        public void AcceptButtonClicked()
        {
            // A tap after acceptance is already stored does nothing, so the tutorial start and the
            // event are not repeated.
            if (ObscuredPrefs.GetInt(UserAgreementAcceptedPref) == 1)
            {
                return;
            }

            // The tutorial data is null-checked; without it, acceptance still goes ahead.
            if (   _tutorialData != null 
                && !_tutorialData.BasicTutorialCompleted.Value)
            {
                    _tutorialData.StartTutorial(TutorialType.BasicTutorial);
            }
            
            ObscuredPrefs.SetInt(UserAgreementAcceptedPref, 1);
            Hide();
            PrivacyPolicyAccepted.SafeInvoke(true);
        }
    }
}
