/*
 * Drives a blinking pointer whose first child, the finger, bobs up and down, optionally while the
 * whole pointer slides repeatedly along an offset. Show activates the object, which restarts the
 * blink in OnEnable, and Hide deactivates it.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Game.Views.UI.Tutorial
{
	public class TutorialPointer : MonoBehaviour
	{
		private const float BlinkCycleDuration = .5f;

		private const float FingerYoyoCycleDuration = 1f;
		private const float FingerCycleYOffset = .25f;

		private Tween _cycleTween;
		private Tween _fingerTween;
		private Tween _blinkTween;

		private Material _material;

		private Transform _finger;
		private Vector3 _defaultFingerPos;

		private void Awake()
		{
			var childRenderer = GetComponent<Renderer>();
			// Renderer.material gives this object its own material copy, so fading it leaves other
			// renderers untouched.
			_material = childRenderer.material;
			childRenderer.sortingOrder = 1001;
			// Deactivated during Awake, so the pointer starts hidden until Show.
			gameObject.SetActive(false);

			_finger = transform.GetChild(0);
			_defaultFingerPos = _finger.localPosition;
		}

		private void OnEnable()
		{
			_blinkTween.Kill();

			var c = _material.color;
			c.a = 1f;
			_material.color = c;

			// Alpha goes from 1 to 0 in 0.5 s and then back, so one full blink takes 1 s.
			_blinkTween = _material.DOFade(0f, BlinkCycleDuration)
				.SetLoops(-1, LoopType.Yoyo);
		}

		public void Show(Vector2 pos)
		{
			gameObject.SetActive(true);
			_cycleTween.Kill();
			_fingerTween.Kill();

			transform.position = pos;
			_finger.localPosition = _defaultFingerPos;
			// Starting from the reset position, the finger rises 0.25 over 1 s and returns.
			_fingerTween = _finger.DOLocalMoveY(FingerCycleYOffset, FingerYoyoCycleDuration)
				.SetRelative()
				.SetLoops(-1, LoopType.Yoyo);
		}

		public void Show(Vector2 pos, Vector2 cycleOffset, float cycleDuration)
		{
			Show(pos);
			// With Restart loops the pointer moves by cycleOffset and snaps back on each cycle,
			// e.g. from (0,0) to (2,0) over cycleDuration, then again from (0,0).
			_cycleTween = transform.DOMove(cycleOffset, cycleDuration)
				.SetRelative()
				.SetLoops(-1, LoopType.Restart);
		}

		public void Hide()
		{
			_cycleTween.Kill();
			gameObject.SetActive(false);
		}
	}
}
