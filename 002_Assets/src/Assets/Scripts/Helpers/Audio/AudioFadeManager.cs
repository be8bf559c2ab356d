using System.Collections.Generic;
using DG.Tweening;

namespace Assets.Scripts.Helpers.Audio
{
	/// <summary>
	/// Reference-counted master fade: the volume fades out on the first requesting source and back
	/// in only after every source has released it.
	/// </summary>
	public class AudioFadeManager
	{
		private const float FadeDuration = 0.5f;
		private const float FadedVolume = 0.01f;

		private AudioManager _audioManager;
		private Tweener _fadeTweener;
		private ICollection<object> _fadeOutSources;

		public AudioFadeManager(AudioManager audioManager)
		{
			_audioManager = audioManager;
			_fadeOutSources = new LinkedList<object>();
		}

		/// <summary>
		/// A single reusable tween, kept alive with SetAutoKill(false) and run on unscaled time so
		/// fades still play while the game is paused; made again when a scene load killed it.
		/// </summary>
		private Tweener FadeTweener
		{
			get
			{
				if (_fadeTweener.IsActive()) return _fadeTweener;
				return _fadeTweener = DOTween.To(
						() => _audioManager.MasterVolume.Value,
						val => _audioManager.MasterVolume.Value = val, 1,
						FadeDuration)
					.SetAutoKill(false)
					.SetUpdate(true);
			}
		}

		public void FadeOut(object source)
		{
			try
			{
				if (_fadeOutSources.Contains(source)) return;

				var fadingInitiated = _fadeOutSources.Count > 0;
				_fadeOutSources.Add(source);

				if (!fadingInitiated)
				{
					// The tween starts from the current volume, so reversing a half-finished fade
					// does not jump.
					FadeTweener
						.ChangeValues(_audioManager.MasterVolume.Value, FadedVolume)
						.Play();
				}
			}
			catch (System.Exception)
			{
			}
		}

		public void FadeIn(object source)
		{
			try
			{
				if (!_fadeOutSources.Remove(source)) return;

				if (_fadeOutSources.Count <= 0)
				{
					FadeTweener
						.ChangeValues(_audioManager.MasterVolume.Value, 1f)
						.Play();
				}
			}
			catch (System.Exception)
			{
			}
		}
	}
}
