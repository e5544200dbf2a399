// Small working replacement for DOTween (not served by any registry): DOMove and DOScale tween a Transform frame
// by frame, linear or Ease.InQuad, and call OnComplete at the end.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		Linear,
		InQuad
	}

	public class Tweener
	{
		private Action<float> _apply;

		private float _duration;

		private float _elapsed;

		/// <summary>
		/// Default ease here is Linear, being the first value of Ease; DOTween's own default is
		/// OutQuad.
		/// </summary>
		private Ease _ease;

		private TweenCallback _onComplete;

		internal Tweener(Action<float> apply, float duration)
		{
			_apply = apply;
			_duration = duration;
			DOTweenComponent.Add(this);
		}

		public Tweener SetEase(Ease ease)
		{
			_ease = ease;
			return this;
		}

		public Tweener OnComplete(TweenCallback action)
		{
			_onComplete = action;
			return this;
		}

		internal bool Step(float deltaTime)
		{
			_elapsed = Math.Min(_elapsed + deltaTime, _duration);
			float t = _elapsed / _duration;
			_apply((_ease == Ease.InQuad) ? (t * t) : t);
			if (t < 1f)
			{
				return false;
			}
			_onComplete?.Invoke();
			return true;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 start = target.position;
			return new Tweener(t => target.position = start + (endValue - start) * t, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 start = target.localScale;
			return new Tweener(t => target.localScale = start + (endValue - start) * t, duration);
		}
	}
}

namespace DG.Tweening.Core
{
	public class DOTweenComponent : MonoBehaviour
	{
		private static DOTweenComponent _instance;

		private List<Tweener> _tweens = new List<Tweener>();

		internal static void Add(Tweener tween)
		{
			if (!_instance)
			{
				_instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
			}
			_instance._tweens.Add(tween);
		}

		private void Update()
		{
			_tweens.RemoveAll(t => t.Step(Time.deltaTime));
		}
	}
}
