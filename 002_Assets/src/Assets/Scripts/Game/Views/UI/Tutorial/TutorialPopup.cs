/*
 * Shows a tutorial message panel that scales in elastically, with an optional button that runs a
 * caller-supplied action. The button listener is added once in Awake and calls whichever action is
 * stored when the click happens, so Show and SetButton can swap it.
 */
using System;
using Assets.Scripts.Helpers.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Views.UI.Tutorial
{
	public class TutorialPopup : MonoBehaviour
	{
		private const float AppearDuration = 1f;
		private const float DisappearDuration = .5f;

		[SerializeField] private Text _text;
		[SerializeField] private Button _button;

		private Tween _tween;
	    private Text _buttonText;
		/// <summary>
		/// Looked up once and cached, including inactive children, because the button may be hidden
		/// at the time.
		/// </summary>
		private Text ButtonText => _buttonText ?? (_buttonText = _button.GetComponentInChildren<Text>(true));
	    private RectTransform RectTransform => (RectTransform) transform;

		private event Action NextButtonAction;

	    private void Awake()
	    {
			_button.onClick.AddListener(() => NextButtonAction.SafeInvoke());
		}

	    public void Show(string content, Vector2 viewportLocation, string buttonLabel = null, Action nextButtonAction = null)
		{
			gameObject.SetActive(true);
			transform.localScale = Vector3.zero;
		    RectTransform.anchoredPosition = Vector2.zero;

			_tween.Kill();
			_tween = transform.DOScale(Vector3.one, AppearDuration)
				.SetEase(Ease.OutElastic, .1f, 0.65f);

			// A label without an action shows a disabled button; an action without a label leaves
			// the button hidden.
			_button.gameObject.SetActive(buttonLabel != null);
			_text.text = content;
			// Assigning the event replaces any earlier handler instead of adding another one.
			NextButtonAction = nextButtonAction;
			ButtonText.text = buttonLabel;
			_button.interactable = nextButtonAction != null;

            // Rebuilds the layout now so the panel size fits the new text in this same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTransform);
        }

	    public void Hide()
	    {
			_tween.Kill();
			_tween = transform.DOScale(Vector3.zero, DisappearDuration)
				.SetEase(Ease.OutQuint)
				.OnComplete(() => gameObject.SetActive(false));
		}

		public void SetButton(Action buttonAction)
		{
			_button.interactable = buttonAction != null;
			NextButtonAction = buttonAction;
		}
	}
}
