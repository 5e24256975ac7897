// Stand-in for DOTween's Sequence: tweens and callbacks laid on one timeline and played as one tween.
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		struct Item { public float at; public Tween tween; public TweenCallback callback; }
		readonly List<Item> items = new List<Item>();
		float lastAt;
		// Playhead inside the current loop; below zero before the first pass, so callbacks at 0 fire.
		float pos = -1f;

		internal Sequence() { easeType = Ease.Linear; }

		internal Sequence Insert(float at, Tween t)
		{
			if (t == null || !t.active || t.parent != null) return this;
			t.parent = this;
			t.isPlaying = true;
			if (t.loops < 0) t.loops = 1;
			DOTween.tweens.Remove(t);
			items.Add(new Item { at = at, tween = t });
			lastAt = at;
			duration = Math.Max(duration, at + t.delay + t.FullDuration);
			return this;
		}

		internal Sequence InsertCallback(float at, TweenCallback callback)
		{
			items.Add(new Item { at = at, callback = callback });
			duration = Math.Max(duration, at);
			return this;
		}

		internal Sequence Append(Tween t) => Insert(duration, t);
		internal Sequence Join(Tween t) => Insert(lastAt, t);
		internal Sequence AppendInterval(float interval) { duration += interval; return this; }
		internal Sequence PrependInterval(float interval)
		{
			for (int i = 0; i < items.Count; i++) { Item it = items[i]; it.at += interval; items[i] = it; }
			lastAt += interval;
			duration += interval;
			return this;
		}

		internal override void Evaluate(float n)
		{
			float p = EaseManager.Evaluate(easeType, n, easeOvershootOrAmplitude, easePeriod) * duration;
			if (p >= pos)
			{
				foreach (Item it in items.ToArray())
				{
					if (!active) return;
					if (it.callback != null) { if (it.at > pos && it.at <= p) it.callback(); }
					else if (it.at <= p && it.at + it.tween.delay + it.tween.FullDuration > pos) it.tween.GoToNested(p - it.at);
				}
			}
			else
			{
				for (int i = items.Count - 1; i >= 0; i--)
					if (items[i].tween != null && items[i].at < pos) items[i].tween.GoToNested(Math.Max(0f, p - items[i].at));
			}
			pos = p;
		}

		// A new loop of a Restart sequence starts from the beginning: the tweens go back to their start.
		internal override void LoopStarted()
		{
			if (loopType != LoopType.Yoyo) { Evaluate(0f); pos = -1f; }
		}

		internal override void LoopRewound() { if (elapsed <= 0f) pos = -1f; }

		internal override void Killed()
		{
			foreach (Item it in items) if (it.tween != null) { it.tween.active = false; it.tween.isPlaying = false; }
		}
	}
}
