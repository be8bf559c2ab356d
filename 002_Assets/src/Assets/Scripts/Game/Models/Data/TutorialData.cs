/*
 * Persists tutorial completion flags and broadcasts tutorial start, step and completion events
 * with a running step number.
 */
using System;
using Assets.Scripts.Helpers.Util;
using CodeStage.AntiCheat.ObscuredTypes;
using UniRx;

namespace Assets.Scripts.Game.Models.Data
{
    public class TutorialData
    {
        public const string BasicTutorialCompletedPref = "BasicTutorialCompleted";
        public const string BlockedBlockTutorialCompletedPref = "BlockedBlockTutorialCompleted";

        public event Action<TutorialType> OnTutorialStart;
        public event Action<TutorialType, int, string> OnTutorialStep;
        public event Action<TutorialType> OnTutorialCompleted;

        private int _currentStep;

        public BoolReactiveProperty BasicTutorialCompleted { get; private set; }
        public BoolReactiveProperty BlockedBlockTutorialCompleted { get; private set; }

        public TutorialData()
        {
            BasicTutorialCompleted = new BoolReactiveProperty(ObscuredPrefs.GetBool(BasicTutorialCompletedPref));
            BlockedBlockTutorialCompleted = new BoolReactiveProperty(ObscuredPrefs.GetBool(BlockedBlockTutorialCompletedPref));

            // Each change of a flag is written back to ObscuredPrefs; UniRx also delivers the
            // current value on subscribing, so the loaded value is written once right away.
            BasicTutorialCompleted.Subscribe(b => ObscuredPrefs.SetBool(BasicTutorialCompletedPref, b));
            BlockedBlockTutorialCompleted.Subscribe(b => ObscuredPrefs.SetBool(BlockedBlockTutorialCompletedPref, b));
        }

        public void StartTutorial(TutorialType type)
        {
            // Resets the counter so the next TutorialStep reports 1.
            _currentStep = 0;
            OnTutorialStart.SafeInvoke(type);
        }

        public void TutorialStep(TutorialType type, string stepName)
        {
            // Incremented before raising, so steps are numbered from 1; the type argument is not
            // compared with the tutorial that was started.
            _currentStep++;
            OnTutorialStep.SafeInvoke(type, _currentStep, stepName);
        }

        public void CompleteTutorial(TutorialType type)
        {
            // Only raises the event; it neither sets a completion flag nor resets the step
            // counter.
            OnTutorialCompleted.SafeInvoke(type);
        }
    }
}
