/*
 * Colours and sizes one score particle. Init gives it a random shuffle of the eight-colour
 * palette, a random uniform scale, and a repeating timer that steps through the shuffled colours
 * until the object is disabled. Other views read CurrentColor when the particle arrives.
 */
using System;
using System.Linq;
using Assets.Scripts.Helpers.Util;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Game.Views.Levels.Row
{
    public class ScoreParticleView : MonoBehaviour
    {
        private const float MinColorChangeInterval = 0.25f;
        private const float MaxColorChangeInterval = 0.75f;
        private const float MaxScale = 3f;
        private const float MinScale = 1f;

        private static readonly Color[] PossibleColors = new Color[]
        {
            new Color(0.76f, 0f, 0.98f), // Purple
            new Color(0f, 0.8f, 1f), // Blue
            new Color(0.2f, 0.8f, 0.6f), // Teal
            new Color(0.2f, 0.8f, 0.2f), // Green
            new Color(1f, 0.8f, 0f), // Orange
            new Color(1f, 0.4f, 0f), // Red-Orange
            new Color(1f, 0f, 0f), // Red
            new Color(1f, 0.15f, 0.5f), // Pink    
        };

        [SerializeField]
        private SpriteRenderer _bodyRenderer;
        
        private Color[] _colors;
        private int _currentColor;
        private IDisposable _colorDisposable;

        public Color CurrentColor => _colors[_currentColor];

        public void Init()
        {
            // Sorting by a fresh random key per colour yields a random order of the palette, and
            // index 0 is shown first.
            _colors = PossibleColors.OrderBy(col => Random.value).ToArray();
            SetCurrentColor(0);
            
            // Also scale
            transform.localScale = Vector3.one * Random.Range(MinScale, MaxScale);
            
            // Also start color increment
            _colorDisposable.SafeDispose();
            // The interval is drawn once per Init, between 0.25 and 0.75 s, and the modulo wraps
            // from the last colour (index 7) back to 0. Disposing the previous timer first keeps a
            // re-initialised particle from running two cycles at once.
            _colorDisposable = Observable.Interval(TimeSpan.FromSeconds(Random.Range(MinColorChangeInterval, MaxColorChangeInterval))).Subscribe(l => { SetCurrentColor((_currentColor + 1) % _colors.Length); });
        }

        private void OnDisable()
        {
            _colorDisposable.SafeDispose();
        }

        private void SetCurrentColor(int currentColor)
        {
            _currentColor = currentColor;
            _bodyRenderer.color = CurrentColor;
        }
    }
}
