/*
 * Turns every direct child of this object into a tab. Selecting one scales it to full size, brings
 * it to the front and restores its colors, while the rest shrink and dim, all tweened with
 * DOTween. Clicks on a child call SelectTab with its index, and TabChanged reports the new index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Helpers.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Helpers.UI
{
    public class ScalingTabsManager : MonoBehaviour
    {
        private IList<ScalingTab> _tabs;

        public event Action<int> TabChanged;

        public int SelectedTab { get; private set; }

        private void Awake()
        {
            _tabs = new List<ScalingTab>();

            var i = 0;
            foreach (Transform t in transform)
            {
                _tabs.Add(new ScalingTab(t));
                var button = t.GetComponent<Button>();
                if (!button)
                {
                    button = t.gameObject.AddComponent<Button>();
                    button.transition = Selectable.Transition.None;
                }

                // The loop counter is copied so each listener captures its own index rather than
                // the final value of i.
                var no = i;
                button.onClick.AddListener(() => { SelectTab(no); });

                i++;
            }

            // Starting from -1 keeps SelectTab(0) from being skipped as a repeat, so the first tab
            // is laid out and announced.
            SelectedTab = -1;
            SelectTab(0);
        }

        public void SelectTab(int no)
        {
            if (_tabs.Count <= 0 || no == SelectedTab) return;

            while (no < 0) no += _tabs.Count;

            // Negative indexes wrap from the end and large ones by modulo; with 4 tabs, -1 becomes
            // 3 and 5 becomes 1.
            SelectedTab = no % _tabs.Count;
            for (var i = 0; i < _tabs.Count; i++) _tabs[i].SetSelected(SelectedTab == i);

            TabChanged.SafeInvoke(SelectedTab);
        }

        private class ScalingTab
        {
            private const float FadeDuration = 1f;
            private const float InactiveScale = 0.65f;
            /// <summary>
            /// Multiplies each graphic's original color, so a white graphic fades to half grey
            /// while its alpha stays unchanged.
            /// </summary>
            private static readonly Color InactiveColorTint = new Color(0.5f, 0.5f, 0.5f);
            private readonly Color[] _defaultColors;
            private readonly Graphic[] _graphics;
            private readonly Transform _transform;
            private Tween _tween;

            public ScalingTab(Transform t)
            {
                _transform = t;
                _graphics = _transform.GetComponentsInChildren<Graphic>();
                _defaultColors = _graphics.Select(g => g.color).ToArray();
            }

            public void SetSelected(bool selected)
            {
                // Killing the previous sequence stops a half-finished transition from fighting the
                // new one.
                _tween.Kill();

                var scaleTw = _transform.DOScale(Vector3.one * (selected ? 1f : InactiveScale), FadeDuration);
                if (selected)
                {
                    scaleTw.SetEase(Ease.OutExpo);
                    _transform.SetAsLastSibling();
                }

                var seq = DOTween.Sequence();
                seq.Append(scaleTw);
                for (var i = 0; i < _graphics.Length; i++)
                    seq.Join(_graphics[i].DOColor(_defaultColors[i] * (selected ? Color.white : InactiveColorTint),
                        FadeDuration));

                _tween = seq;
            }
        }
    }
}
