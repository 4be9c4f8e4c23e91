// Stand-in for DOTween (DG.Tweening): tweens and sequences interpolate over engine time as frames pass, raise their callbacks and complete;
// a tween whose target was destroyed is killed, and so is a sequence holding one.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	/// <summary>
	/// Only some of DOTween's ease types exist here, and without DOTween's leading Unset value, so
	/// their numeric values differ from the library's.
	/// </summary>
	public enum Ease { Linear, InQuad, OutQuad, InCubic, OutCubic, InQuart, InQuint, InCirc, OutCirc, OutElastic, InBack, OutBack, InOutBack }
	/// <summary>
	/// DOTween also has LoopType.Incremental, which this stub lacks.
	/// </summary>
	public enum LoopType { Restart, Yoyo }

	public abstract class Tween
	{
		internal object target;
		internal float delay, duration, elapsed, overshoot = 1.70158f, period;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease;
		internal bool playing = true, started, completed, killed, sequenced;
		internal TweenCallback onComplete;
		internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; } }

		// Moves to a position (delay included): starts the tween when first reached, completes it at its end.
		internal void Goto(float position)
		{
			if (target is Object o && o == null) { Kill(); return; }
			if (killed || position < delay) { return; }
			if (!started) { started = true; Startup(); }
			float e = Mathf.Min(position, FullDuration) - delay;
			int loop = duration <= 0 ? 0 : (int)(e / duration);
			float local = duration <= 0 ? 1 : e - loop * duration;
			bool end = loops >= 0 && e >= duration * loops;
			if (end) { loop = loops - 1; local = duration; }
			float t = duration <= 0 ? 1 : local / duration;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) { t = 1 - t; }
			Apply(t, loop);
			if (killed) { return; }
			if (end && !completed) { completed = true; playing = false; onComplete?.Invoke(); if (!sequenced) { Kill(); } }
		}
		internal virtual void Startup() { }
		internal abstract void Apply(float t, int loop);
		internal void Advance(float dt) { if (playing && !killed && !completed) { elapsed += dt; Goto(elapsed); } }

		public void Kill(bool complete = false)
		{
			if (killed || sequenced) { return; }
			if (complete) { Complete(); }
			killed = true;
			playing = false;
			DOTween.Remove(this);
		}
		public void Complete() { if (!killed && !completed) { elapsed = loops < 0 ? delay + duration : FullDuration; if (loops < 0) { loops = 1; } Goto(elapsed); } }
		public void Play() { if (!completed) { playing = true; } }
		public void Pause() { playing = false; }
		public bool IsPlaying() { return playing && !killed && !completed; }
		public YieldInstruction WaitForCompletion() { return DOTween.Updater.StartCoroutine(Wait()); }
		IEnumerator Wait() { while (!killed && !completed) { yield return null; } }
	}

	public class Tweener : Tween
	{
		internal Action startup, from;
		internal Action<float> apply;
		internal Tweener(object target, float duration) { this.target = target; this.duration = duration; ease = Ease.OutQuad; DOTween.Add(this); }
		internal override void Startup() { startup?.Invoke(); }
		internal override void Apply(float t, int loop) { apply?.Invoke(Evaluate(ease, t, overshoot, period)); }

		internal static float Evaluate(Ease ease, float t, float s, float p)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.InCubic: return t * t * t;
				case Ease.OutCubic: return (t - 1) * (t - 1) * (t - 1) + 1;
				case Ease.InQuart: return t * t * t * t;
				case Ease.InQuint: return t * t * t * t * t;
				case Ease.InCirc: return 1 - Mathf.Sqrt(1 - t * t);
				case Ease.OutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
				case Ease.InBack: return t * t * ((s + 1) * t - s);
				case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
				case Ease.InOutBack:
					s *= 1.525f;
					return t < 0.5f ? 2 * t * t * ((s + 1) * 2 * t - s) : (2 * t - 2) * (2 * t - 2) * ((s + 1) * (2 * t - 2) + s) / 2 + 1;
				case Ease.OutElastic:
					if (t <= 0 || t >= 1) { return t <= 0 ? 0 : 1; }
					if (p <= 0) { p = 0.3f; }
					float a = Mathf.Max(1, s), shift = s < 1 ? p / 4 : p / (2 * Mathf.PI) * Mathf.Asin(1 / a);
					return a * Mathf.Pow(2, -10 * t) * Mathf.Sin((t - shift) * 2 * Mathf.PI / p) + 1;
				default: return 1 - (1 - t) * (1 - t);
			}
		}
	}

	public sealed class Sequence : Tween
	{
		readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
		float lastAt;
		int lastLoop = -1;
		internal Sequence() { ease = Ease.Linear; DOTween.Add(this); }

		internal override void Apply(float t, int loop)
		{
			// As DOTween's safe mode does, a sequence goes with a target of its tweens that was destroyed, callbacks and all.
			if (items.Exists(i => i.tween.target is Object o && o == null)) { Kill(); return; }
			float local = Tweener.Evaluate(ease, t, overshoot, period) * duration;
			if (loop != lastLoop) { lastLoop = loop; foreach (var item in items) { item.tween.completed = false; } }
			foreach (var (at, tween) in items.ToArray()) { if (local >= at || tween.started) { tween.Goto(Mathf.Clamp(local - at, 0, tween.FullDuration)); } }
		}

		internal Sequence Insert(float atPosition, Tween t)
		{
			if (t == null || t.sequenced) { return this; }
			DOTween.Remove(t);
			t.sequenced = true;
			t.playing = true;
			if (t.loops < 0) { t.loops = 1; }
			items.Add((atPosition, t));
			lastAt = atPosition;
			duration = Mathf.Max(duration, atPosition + t.FullDuration);
			return this;
		}
		public Sequence Append(Tween t) { return Insert(duration, t); }
		public Sequence Join(Tween t) { return Insert(lastAt, t); }
		public Sequence AppendInterval(float interval) { duration += interval; return this; }
		public Sequence AppendCallback(TweenCallback callback) { return Insert(duration, new Tweener(null, 0) { onComplete = callback }); }
	}

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static TweenUpdater updater;
		internal static MonoBehaviour Updater
		{
			get
			{
				if (updater == null)
				{
					var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
					Object.DontDestroyOnLoad(go);
					updater = go.AddComponent<TweenUpdater>();
				}
				return updater;
			}
		}
		internal static void Add(Tween t) { tweens.Add(t); _ = Updater; }
		internal static void Remove(Tween t) { tweens.Remove(t); }
		public static Sequence Sequence() { return new Sequence(); }
		internal static int Kill(object target, bool complete)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray()) { if (Equals(t.target, target)) { t.Kill(complete); n++; } }
			return n;
		}
		internal static void Update(float dt)
		{
			foreach (Tween t in tweens.ToArray())
			{
				try { t.Advance(dt); }
				catch (Exception e) { Debug.LogException(e); t.Kill(); }
			}
		}
		internal static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
		{
			T start = default(T);
			var t = new Tweener(target, duration);
			t.startup = () => start = get();
			t.apply = p => set(lerp(start, end, p));
			t.from = () => { T current = get(); set(end); end = current; };
			return t;
		}
	}

	sealed class TweenUpdater : MonoBehaviour
	{
		void Update() { DOTween.Update(Time.deltaTime); }
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.ease = ease; t.overshoot = overshoot; return t; }
		public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween { t.ease = ease; t.overshoot = amplitude; t.period = period; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static Tweener From(this Tweener t) { t.from?.Invoke(); return t; }
	}

	public static class ShortcutExtensions
	{
		static float F(float a, float b, float t) { return Mathf.LerpUnclamped(a, b, t); }
		static Vector2 V2(Vector2 a, Vector2 b, float t) { return Vector2.LerpUnclamped(a, b, t); }
		static Vector3 V3(Vector3 a, Vector3 b, float t) { return Vector3.LerpUnclamped(a, b, t); }
		static Color Alpha(Color c, float a) { c.a = a; return c; }

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) { return DOTween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration, V3); }
		public static Tweener DOScale(this Transform target, float endValue, float duration) { return target.DOScale(Vector3.one * endValue, duration); }
		public static Tweener DOScaleX(this Transform target, float endValue, float duration) { return DOTween.To(target, () => target.localScale.x, v => target.localScale = new Vector3(v, target.localScale.y, target.localScale.z), endValue, duration, F); }
		public static Tweener DOScaleY(this Transform target, float endValue, float duration) { return DOTween.To(target, () => target.localScale.y, v => target.localScale = new Vector3(target.localScale.x, v, target.localScale.z), endValue, duration, F); }
		/// <summary>
		/// Here snapping is ignored by every shortcut that takes it; in DOTween, snapping set to
		/// true rounds the tweened values to whole numbers.
		/// </summary>
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) { return DOTween.To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, V3); }
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) { return DOTween.To(target, () => target.localPosition.x, v => target.localPosition = new Vector3(v, target.localPosition.y, target.localPosition.z), endValue, duration, F); }
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) { return DOTween.To(target, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration, F); }
		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) { return DOTween.To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, V2); }
		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) { return DOTween.To(target, () => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), endValue, duration, F); }
		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) { return DOTween.To(target, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration, F); }
		public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) { return DOTween.To(target, () => target.anchorMin, v => target.anchorMin = v, endValue, duration, V2); }
		public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) { return DOTween.To(target, () => target.anchorMax, v => target.anchorMax = v, endValue, duration, V2); }
		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) { return DOTween.To(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, V2); }
		public static Tweener DOFade(this Graphic target, float endValue, float duration) { return DOTween.To(target, () => target.color.a, v => target.color = Alpha(target.color, v), endValue, duration, F); }
		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) { return DOTween.To(target, () => target.alpha, v => target.alpha = v, endValue, duration, F); }
		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) { return DOTween.To(target, () => target.color.a, v => target.color = Alpha(target.color, v), endValue, duration, F); }
		public static Tweener DOFade(this AudioSource target, float endValue, float duration) { return DOTween.To(target, () => target.volume, v => target.volume = v, endValue, duration, F); }
		public static Tweener DOFillAmount(this Image target, float endValue, float duration) { return DOTween.To(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration, F); }
		public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false) { return DOTween.To(target, () => target.horizontalNormalizedPosition, v => target.horizontalNormalizedPosition = v, endValue, duration, F); }
		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
	}
}
