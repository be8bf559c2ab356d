/*
 * Builds a row of Tab instances from TabInfo entries, keeps one of them active, and every frame
 * moves a shared highlight, ActiveBack, toward the active tab's position and size. Tabs are built
 * either in Start from the inspector list or earlier through Initialize with a list given in code.
 * Clicks route through SwitchToTab, which raises TabChanged.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Helpers.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Helpers.UI
{
    public class TabManager : MonoBehaviour
    {
        private const float ActiveBackgroundLerpSpeed = 30f;
        public List<TabInfo> Tabs;
        public Color ActiveTextColor;
        public Color InactiveTextColor;
        public RectTransform ActiveBack;
        [SerializeField]
        private Tab _tabPrefab;
        private IList<Tab> _tabs;

        public int ActiveTab { get; private set; } = -1;

        private void Start()
        {
            // Skipped when Initialize already ran, so tabs given in code are not built a second
            // time.
            if (_tabs == null) Initialize();
        }

        private void Update()
        {
            // ActiveTab stays -1 until a tab exists, so with no tabs nothing is indexed.
            if (ActiveTab >= 0)
            {
                var activeTab = (RectTransform)_tabs[ActiveTab].transform;
                var activeBack = (RectTransform)ActiveBack.transform;
                // The lerp factor is deltaTime × 30, so at 60 frames per second the highlight
                // closes half the remaining gap each frame.
                activeBack.position = Vector3.Lerp(activeBack.position, activeTab.position,
                    Time.deltaTime * ActiveBackgroundLerpSpeed);
                activeBack.sizeDelta = Vector2.Lerp(activeBack.sizeDelta, activeTab.sizeDelta,
                    Time.deltaTime * ActiveBackgroundLerpSpeed);
            }
        }

        public event Action<TabInfo, int> TabChanged;

        public void Initialize(List<TabInfo> tabs)
        {
            Tabs = tabs;
            Initialize();
        }

        public void Initialize()
        {
            _tabs = new List<Tab>();

            foreach (var tabInfo in Tabs)
            {
                // The index is read before the add, so each click listener captures its own tab's
                // position.
                var index = _tabs.Count;
                var tab = Instantiate(_tabPrefab, transform, false);
                tab.gameObject.SetActive(true);
                tab.Initialize(tabInfo.Name, tabInfo.ActiveSprite, tabInfo.InactiveSprite);
                tab.GetComponent<Button>().onClick.AddListener(() => { SwitchToTab(index); });
                _tabs.Add(tab);
            }

            if (_tabs.Count > 0)
            {
                ActiveTab = 0;
                _tabs[ActiveTab].Active = true;
            }
        }

        public void SwitchToTab(int index)
        {
            // Reselecting the active tab does nothing and raises no event.
            if (ActiveTab == index) return;

            ActiveTab = index;
            foreach (var tab in _tabs)
                tab.Active = false;

            _tabs[index].Active = true;
            TabChanged.SafeInvoke(Tabs[index], index);
        }
    }

    [Serializable]
    public class TabInfo
    {
        public string Name;
        public Sprite ActiveSprite;
        public Sprite InactiveSprite;
    }
}
