/*
 * Shows a half-transparent copy of a block that plays an appear or disappear Spine animation.
 * Start tints it with the solid block colour and then overwrites every slot's alpha with 0.5.
 */
using Assets.Scripts.Helpers.Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Game.Views.UI.Tutorial
{
	public class TutorialBlockGhost : MonoBehaviour
	{
		[SerializeField, SpineAnimation]
		private string _appearAnimation;

		[SerializeField, SpineAnimation]
		private string _disappearAnimation;

		private SkeletonAnimation _animator;
		private SpineColorSetter _colorSetter;
		private TutorialBlockGhostAnimationType _prevPlayedAnim;

		private void Awake()
		{
			_animator = GetComponentInChildren<SkeletonAnimation>();
		}

		private void Start()
		{
			GetComponentInChildren<SpineColorSetter>().SetColor(Blocks.SpineBlockView.SolidatedColor);

			// This runs after the color setter, so the 0.5 alpha is written last; it replaces each
			// slot's alpha rather than scaling it.
			foreach (var slot in _animator.Skeleton.Slots)
			{
				var color = slot.GetColor();
				color.a = 0.5f;
				slot.SetColor(color);
			}
		}

		public void Play(TutorialBlockGhostAnimationType anim, bool skipForward = false)
		{
			string animation = null;
			switch (anim)
			{
				case TutorialBlockGhostAnimationType.Appear:
					animation = _appearAnimation;
					break;

				case TutorialBlockGhostAnimationType.Disappear:
					animation = _disappearAnimation;
					break;
			}

			// Asking again for the type played last does not restart the animation.
			if (_prevPlayedAnim != anim)
			{
				_animator.AnimationState.SetAnimation(0, animation, false);
				_prevPlayedAnim = anim;
			}

			if (skipForward)
			{
				// Advancing 1000 seconds at once pushes the non-looping animation to its last
				// frame, for example jumping straight to the fully disappeared pose.
				_animator.Update(1_000f);
			}
		}
	}
}
