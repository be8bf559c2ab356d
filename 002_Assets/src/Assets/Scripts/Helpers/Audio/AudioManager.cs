/*
 * Plays one-shot effects through a ring of ten pooled AudioSources and looping ambient sounds
 * through AudioSources added on demand, looking clips up by AudioClipType in the serialized
 * _audioClips dictionary. Each source is stored with its base volume, so its real volume is base ×
 * category (effect or ambient) × master, and RefreshVolume recomputes every source from those
 * bases. The three volumes are reactive properties seeded from PlayerPrefs; Awake subscribes
 * RefreshVolume to each, which also writes them back. Update pauses the sources flagged as time
 * dependent when Time.timeScale drops to about zero and resumes them when it rises.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Helpers.Utility;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UniRx;
using UnityEngine;
using IDisposable = System.IDisposable;

namespace Assets.Scripts.Helpers.Audio
{
	public class AudioManager : SerializedMonoBehaviour
	{
		private const int AudioPoolSize = 10;
		private const string MasterVolumeKey = "MasterVolume";
		private const string EffectVolumeKey = "EffectVolume";
		private const string AmbientVolumeKey = "AmbientVolume";
		public bool SkipSavingMasterVolume;

		[OdinSerialize]
		private Dictionary<AudioClipType, AudioClipVolumePair> _audioClips;

		/// <summary>
		/// Each pooled source paired with the base volume it last played at, before effect and
		/// master scaling.
		/// </summary>
		private Pair<AudioSource, float>[] _audioSourcePool;
		private IList<Pair<AudioSource, float>> _ambientAudioSources;
		/// <summary>
		/// Sources that follow Time.timeScale; SetPaused prunes finished or destroyed ones from
		/// here.
		/// </summary>
		private IList<AudioSource> _timeDependentAudioSources;

		/// <summary>
		/// Next pool slot; it wraps, so the eleventh play reuses the first source and cuts off its
		/// clip if it is still playing.
		/// </summary>
		private int _cur;
		private bool _paused;

		public FloatReactiveProperty MasterVolume
		{
			// Created on first read with the saved value, or 1 when none was saved; later writes
			// notify the subscriptions made in Awake.
			get { return _masterVolume ?? (_masterVolume = new FloatReactiveProperty(PlayerPrefs.GetFloat(MasterVolumeKey, 1))); }
		}

		private FloatReactiveProperty _masterVolume;

		public FloatReactiveProperty EffectVolume
		{
			get { return _effectVolume ?? (_effectVolume = new FloatReactiveProperty(PlayerPrefs.GetFloat(EffectVolumeKey, 1))); }
		}

		private FloatReactiveProperty _effectVolume;

		public FloatReactiveProperty AmbientVolume
		{
			get { return _ambientVolume ?? (_ambientVolume = new FloatReactiveProperty(PlayerPrefs.GetFloat(AmbientVolumeKey, 1))); }
		}

		private FloatReactiveProperty _ambientVolume;

		public Dictionary<AudioClipType, AudioClipVolumePair> AudioClips { get { return _audioClips; } }
		
		#region Lifecycle

		private void Awake()
		{
			_timeDependentAudioSources = new List<AudioSource>();

			if (!GetComponent<AudioListener>()) gameObject.AddComponent<AudioListener>();

			// UniRx pushes the current value on Subscribe, so each of these runs RefreshVolume at
			// once, before the pool exists.
			MasterVolume.Subscribe(vol => RefreshVolume());
			EffectVolume.Subscribe(vol => RefreshVolume());
			AmbientVolume.Subscribe(vol => RefreshVolume());

			_audioSourcePool = new Pair<AudioSource, float>[AudioPoolSize];
			for (int i = 0; i < _audioSourcePool.Length; i++)
				_audioSourcePool[i] = new Pair<AudioSource, float>(gameObject.AddComponent<AudioSource>(), 1);
		}

		private void Update()
		{
			// Below 0.001 the game counts as paused; SetPaused ignores repeats, so most frames do
			// no work.
			SetPaused(Time.timeScale < 0.001f);
		}

		#endregion

		#region Effect

		public void Play(AudioClipType clip, float volume = 1, bool timeDependent = false, float pitch = 1)
		{
			// The dictionary indexer throws when the clip type has no entry.
			var clipVolumePair = _audioClips[clip];
			PlayClip(clipVolumePair.Clip, clipVolumePair.Volume * volume, timeDependent, pitch);
		}

		public void Play(AudioClipType clip, bool timeDependent, float pitch = 1)
		{
			Play(clip, 1, timeDependent, pitch);
		}

		private void PlayClip(AudioClip clip, float volume, bool timeDependent, float pitch)
		{
			var found = _audioSourcePool[_cur];
			found.Variable1.clip = clip;
			// Example: volume 0.4 (entry 0.8 × argument 0.5) with effect 1 and master 0.5 gives
			// 0.2 here, and 0.4 is kept as the base.
			found.Variable1.volume = volume * EffectVolume.Value * MasterVolume.Value;
			found.Variable2 = volume;
			found.Variable1.pitch = pitch;

			found.Variable1.Play();

			_cur = (_cur + 1) % _audioSourcePool.Length;
			
			// Pool sources are reused for unrelated clips, so membership is reset on every play;
			// otherwise a source last used for a time-dependent clip would still be paused.
			if (timeDependent)
			{
				if (!_timeDependentAudioSources.Contains(found.Variable1)) _timeDependentAudioSources.Add(found.Variable1);
			}
			else
			{
				_timeDependentAudioSources.Remove(found.Variable1);
			}
		}

		#endregion

		#region Ambient

		/// <summary>
		/// Replaces every current ambient sound with the given ones; a call with no pairs just
		/// stops them all.
		/// </summary>
		public void PlayAmbient(params AudioClipTypeVolumePair[] clipVolumePairs)
		{
			PlayAmbientClip(clipVolumePairs
				.Select(pair =>
				{
					var clipVolumePair = _audioClips[pair.Clip];
					return new AudioClipVolumeTimeDependency
					{
						Clip = clipVolumePair.Clip,
						Volume = clipVolumePair.Volume * pair.Volume,
						TimeDependent = pair.TimeDependent
					};
				})
				.ToList());
		}

		/// <summary>
		/// Adds one ambient sound beside the current ones and returns a handle whose Dispose stops
		/// and removes it.
		/// </summary>
		public IDisposable AddAmbient(AudioClipTypeVolumePair pair)
		{
			if (_ambientAudioSources == null) _ambientAudioSources = new List<Pair<AudioSource, float>>();

			var clipVolumePair = _audioClips[pair.Clip];
			return AddAmbientClip(new AudioClipVolumeTimeDependency
			{
				Clip = clipVolumePair.Clip,
				Volume = clipVolumePair.Volume * pair.Volume,
				TimeDependent = pair.TimeDependent
			});
		}

		private void PlayAmbientClip(IList<AudioClipVolumeTimeDependency> clipVolumePairs)
		{
			if (_ambientAudioSources != null)
			{
				foreach (var audioSource in _ambientAudioSources)
				{
					// Destroys only the AudioSource components, not the GameObject they share with
					// the manager.
					Destroy(audioSource.Variable1);
				}
			}

			_ambientAudioSources = new List<Pair<AudioSource, float>>();

			foreach (var clip in clipVolumePairs)
			{
				AddAmbientClip(clip);
			}
		}

		private IDisposable AddAmbientClip(AudioClipVolumeTimeDependency clip)
		{
			var audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.clip = clip.Clip;
			audioSource.volume = clip.Volume * AmbientVolume.Value * MasterVolume.Value;
			audioSource.loop = true;
			audioSource.Play();

			var pair = new Pair<AudioSource, float>(audioSource, clip.Volume);
			_ambientAudioSources.Add(pair);

			if (clip.TimeDependent && !_timeDependentAudioSources.Contains(audioSource))
			{
				_timeDependentAudioSources.Add(audioSource);
			}
			else
			{
				_timeDependentAudioSources.Remove(audioSource);
			}

			// Removing the pair first keeps RefreshVolume from touching the destroyed source.
			return new AmbientSound(() =>
			{
				_ambientAudioSources.Remove(pair);
				Destroy(pair.Variable1);
			});
		}

		#endregion

		public void RefreshVolume()
		{
			// Guards the calls that Awake's subscriptions make before the pool is built.
			if (_audioSourcePool == null) return;
			foreach (var source in _audioSourcePool)
			{
				source.Variable1.volume = source.Variable2 * EffectVolume.Value * MasterVolume.Value;
			}

			if (_ambientAudioSources != null)
			{
				foreach (var source in _ambientAudioSources)
				{
					source.Variable1.volume = source.Variable2 * AmbientVolume.Value * MasterVolume.Value;
				}
			}

			// With SkipSavingMasterVolume set, master changes, such as the values AudioFadeManager
			// tweens into MasterVolume, are not persisted; effect and ambient volumes are saved on
			// every refresh.
			if (!SkipSavingMasterVolume) PlayerPrefs.SetFloat(MasterVolumeKey, MasterVolume.Value);
			PlayerPrefs.SetFloat(EffectVolumeKey, EffectVolume.Value);
			PlayerPrefs.SetFloat(AmbientVolumeKey, AmbientVolume.Value);
		}

		private void SetPaused(bool paused)
		{
			if (_paused == paused) return;
			_paused = paused;

			for (int i = 0; i < _timeDependentAudioSources.Count; i++)
			{
				var audioSource = _timeDependentAudioSources[i];
				// Destroyed sources, and when pausing those that already stopped, are dropped; i--
				// keeps the loop on the element that slides into this index.
				if (!audioSource || (!audioSource.isPlaying && _paused))
				{
					_timeDependentAudioSources.RemoveAt(i--);
					continue;
				}

				if (_paused) audioSource.Pause();
				else audioSource.UnPause();
			}
		}

		#region Utility

		[System.Serializable]
		public struct AudioClipVolumePair
		{
			public AudioClip Clip;

			[Range(0, 1)]
			public float Volume;

			public AudioClipVolumePair(AudioClip clip, float volume)
			{
				Clip = clip;
				Volume = volume;
			}
		}

		private class AudioClipVolumeTimeDependency
		{
			public AudioClip Clip;
			public float Volume;
			public bool TimeDependent;
		}

		/// <summary>
		/// Dispose runs the removal once; later calls do nothing.
		/// </summary>
		private class AmbientSound : IDisposable
		{
			private readonly System.Action _audioSourceRemovalAction;
			private bool _disposed;

			public AmbientSound(System.Action audioSourceRemovalAction)
			{
				_audioSourceRemovalAction = audioSourceRemovalAction;
			}

			public void Dispose()
			{
				if (_disposed) return;
				_audioSourceRemovalAction.Invoke();
				_disposed = true;
			}
		}

		#endregion
	}
	
	/// <summary>
	/// Request for an ambient clip whose volume multiplies the clip's configured volume.
	/// </summary>
	public class AudioClipTypeVolumePair
	{
		public AudioClipType Clip { get; private set; }
		public float Volume { get; private set; }
		public bool TimeDependent { get; private set; }
		
		public AudioClipTypeVolumePair(AudioClipType clip, float volume = 1, bool timeDependent = false)
		{
			Clip = clip;
			Volume = volume;
			TimeDependent = timeDependent;
		}
		
		public AudioClipTypeVolumePair(AudioClipType clip, bool timeDependent) 
			: this(clip, 1, timeDependent) {}
	}
}
