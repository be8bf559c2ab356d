/*
 * Plays tutorial Spine animations on track 0 of a child skeleton, picked by an enum value that is
 * used directly as an index into the inspector-assigned name array. The overload that takes a
 * position moves the object first and then delegates.
 */
using System;
using Spine;
using Spine.Unity;
using UnityEngine;
using Animation = Spine.Animation;

namespace Assets.Scripts.Game.Views.UI.Tutorial
{
	public class TutorialAnimation : MonoBehaviour
	{
		[SerializeField, SpineAnimation]
		private string[] _animations;

		private SkeletonAnimation _animator;

		private void Awake()
		{
			_animator = GetComponentInChildren<SkeletonAnimation>();
		}

		public TrackEntry Play(TutorialAnimationType anim, bool loop, Vector2 position, Action postAction = null)
		{
			transform.position = position;
			return Play(anim, loop, postAction);
		}

		public TrackEntry Play(TutorialAnimationType anim, bool loop, Action postAction = null)
		{
			string animation = null;
			int animIndex = (int)anim;
			// An index outside the array or an empty slot leaves animation null, so the else
			// branch clears the skeleton and returns null instead of throwing.
			if (animIndex < _animations.Length && animIndex >= 0)
			{
				animation = _animations[animIndex];
			}

			if (!string.IsNullOrEmpty(animation))
			{
				var trackEntry = _animator.AnimationState.SetAnimation(0, animation, loop);
				if (postAction != null)
				{
					// For a looping entry, Spine raises Complete at the end of every loop, so
					// postAction runs again on each repeat.
					trackEntry.Complete += (entry => postAction());
				}
				return trackEntry;
			}
			else
			{
				_animator.ClearState();
				return null;
			}
		}
	}
}
