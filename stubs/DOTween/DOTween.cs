// Stand-in for DOTween (DG.Tweening): not DOTween, only the members that this project calls. Tweens
// are linear. A tween takes its start value when it starts and moves by Time.deltaTime on every
// frame, through the hidden object "[DOTween]" that outlives scene loads, and ends on its end value.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum LogBehaviour { ErrorsOnly }
	public enum LoopType { Restart, Yoyo }
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public abstract class Tween
	{
		internal float duration, elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal bool started;

		public float Duration() => duration;
		internal abstract void Startup();
		internal abstract void Apply(float position);

		// Moves on by dt; true once every loop is done.
		internal bool Step(float dt)
		{
			if (!started)
			{
				started = true;
				Startup();
			}
			elapsed += dt;
			bool done = loops >= 0 && elapsed >= duration * loops;
			int loop = done ? loops - 1 : (int)(elapsed / duration);
			float f = done ? 1 : elapsed / duration - loop;
			// Positions advance linearly here, whereas DOTween eases tweens with Ease.OutQuad by
			// default, so values between the ends differ from the library's.
			Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - f : f);
			return done;
		}
	}

	public class Tweener : Tween
	{
		internal DOGetter<Vector3> getter;
		internal DOSetter<Vector3> setter;
		internal Vector3 start, end, endValue;
		internal bool relative;

		internal override void Startup()
		{
			start = getter();
			end = relative ? start + endValue : endValue;
		}

		internal override void Apply(float position) => setter(position >= 1 ? end : start + (end - start) * position);
	}

	public class Sequence : Tween
	{
		internal List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
		internal float lastStart;

		internal override void Startup() { }

		// Each tween reached so far is set to where the sequence's time puts it.
		internal override void Apply(float position)
		{
			float time = position * duration;
			foreach (var item in items)
			{
				var t = item.Value;
				if (!t.started && time < item.Key) continue;
				if (!t.started)
				{
					t.started = true;
					t.Startup();
				}
				t.Apply(Mathf.Clamp((time - item.Key) / t.duration, 0, 1));
			}
		}
	}

	public static class DOTween
	{
		internal static List<Tween> tweens = new List<Tween>();
		static GameObject manager;

		/// <summary>
		/// All three arguments are ignored and only the hidden updater is made. DOTween's Init
		/// applies them as global settings and returns a settings object, but this one returns
		/// nothing.
		/// </summary>
		public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => Add<Tween>(null);

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
			=> Add(new Tweener { getter = getter, setter = setter, endValue = endValue, duration = duration });

		public static Sequence Sequence() => Add(new Sequence());

		internal static T Add<T>(T tween) where T : Tween
		{
			if (manager == null)
			{
				manager = new GameObject("[DOTween]");
				manager.AddComponent<DOTweenComponent>();
				UnityEngine.Object.DontDestroyOnLoad(manager);
			}
			if (tween != null) tweens.Add(tween);
			return tween;
		}
	}

	public class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			foreach (var t in DOTween.tweens.ToArray())
				if (t.Step(Time.deltaTime)) DOTween.tweens.Remove(t);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		public static Tweener SetRelative(this Tweener t)
		{
			t.relative = true;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			s.lastStart = s.duration;
			return s.Insert(s.duration, t);
		}

		public static Sequence Join(this Sequence s, Tween t) => s.Insert(s.lastStart, t);

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			DOTween.tweens.Remove(t);
			s.items.Add(new KeyValuePair<float, Tween>(atPosition, t));
			s.duration = Math.Max(s.duration, atPosition + t.duration);
			return s;
		}
	}

	public static class ShortcutExtensions
	{
		static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
			=> DOTween.To(() => new Vector3(getter(), 0), v => setter(v.x), new Vector3(endValue, 0), duration);

		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) => DOTween.To(() => t.position, v => t.position = v, endValue, duration);
		public static Tweener DOMoveX(this Transform t, float endValue, float duration) => To(() => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), endValue, duration);
		public static Tweener DOMoveY(this Transform t, float endValue, float duration) => To(() => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, duration);
		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) => To(() => t.localPosition.y, y => t.localPosition.y = y, endValue, duration);
		public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) => DOTween.To(() => t.rotation.eulerAngles, v => t.rotation.eulerAngles = v, endValue, duration);
		public static Tweener DOScale(this Transform t, float endValue, float duration) => DOTween.To(() => t.localScale, v => t.localScale = v, new Vector3(endValue, endValue, endValue), duration);
		public static Tweener DOScaleY(this Transform t, float endValue, float duration) => To(() => t.localScale.y, y => t.localScale.y = y, endValue, duration);
		public static Tweener DOFade(this Text t, float endValue, float duration) => To(() => t.color.a, a => t.color.a = a, endValue, duration);
	}
}
