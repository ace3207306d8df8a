/*
 * Plays a tk2d sprite animation as a pooled effect and passes the animator's completion and
 * frame-event callbacks on, first to its own events and then to the base effect events. On
 * completion the base class may release the effect back to its pool, so OnAnimationCompleted
 * subscribers run before that release.
 */
using System;
using UnityEngine;

public class AnimatedEffect : BaseEffect 
{
	public event Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> OnAnimationCompleted;
	public event Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> OnAnimationTriggered;

	public tk2dSpriteAnimator SpriteAnimator;

	protected AnimatedEffectConfig _config;

	private void OnEnable()
	{
		if (SpriteAnimator != null)
		{
			// Plain assignment replaces any earlier handler, so enabling the effect again never
			// stacks callbacks.
			SpriteAnimator.AnimationCompleted = OnSpriteAnimationCompleted;
			SpriteAnimator.AnimationEventTriggered = OnSpriteAnimationTriggered;
		}
	}

	private void OnSpriteAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		if (OnAnimationCompleted != null) OnAnimationCompleted(animator, clip);

		FireEventEffectCompleted();
	}

	private void OnSpriteAnimationTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int currentFrame)
	{
		if (OnAnimationTriggered != null) OnAnimationTriggered(animator, clip, currentFrame);
		FireEventEffectTriggered(currentFrame);
	}

	public override void Play(Vector3 pos, BaseEffectConfig conf = null)
	{
		base.Play(pos, conf);

		_config = conf as AnimatedEffectConfig;

		if (_config != null)
		{
			if (SpriteAnimator != null)
			{
				// A null or empty ClipName falls back to the animator's parameterless Play.
				if (!String.IsNullOrEmpty(_config.ClipName))
				{
					SpriteAnimator.Play(_config.ClipName);
				}
				else
				{
					SpriteAnimator.Play();
				}

				if (SpriteAnimator.Paused)
				{
					SpriteAnimator.Resume();
				}
			}
		}
		else if (SpriteAnimator != null)
		{
			SpriteAnimator.Play();
			if (SpriteAnimator.Paused)
			{
				SpriteAnimator.Resume();
			}
		}
	}
}
