// Stand-in for the Spine runtime's AnimationState, AnimationStateData and TrackEntry: animations play on tracks in time and raise their start, complete, end and key events.
using System;

namespace Spine
{
	public class AnimationStateData
	{
		public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData ?? throw new ArgumentNullException(nameof(skeletonData)); }
		public SkeletonData SkeletonData { get; }
		public float DefaultMix { get; set; }
	}

	public class TrackEntry
	{
		internal TrackEntry next;
		internal int completions;
		public Animation animation;
		public int trackIndex;
		public bool loop;
		public float delay, trackTime, timeScale = 1f, animationStart, animationEnd, animationLast = -1f;

		public event AnimationState.TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
		public event AnimationState.TrackEntryEventDelegate Event;

		public Animation Animation => animation;
		public int TrackIndex => trackIndex;
		public TrackEntry Next => next;
		public bool Loop { get => loop; set => loop = value; }
		public float Delay { get => delay; set => delay = value; }
		public float TrackTime { get => trackTime; set => trackTime = value; }
		public float TimeScale { get => timeScale; set => timeScale = value; }
		public float AnimationStart { get => animationStart; set => animationStart = value; }
		public float AnimationEnd { get => animationEnd; set => animationEnd = value; }
		public float AnimationLast { get => animationLast; set => animationLast = value; }
		/// <summary>Time within the animation: wraps when looping, holds at the end otherwise.</summary>
		public float AnimationTime
		{
			get
			{
				float d = animationEnd - animationStart;
				if (loop) return d == 0f ? animationStart : trackTime % d + animationStart;
				return Math.Min(trackTime + animationStart, animationEnd);
			}
		}
		/// <summary>True once the track time has reached the animation's length (and stays so while looping).</summary>
		public bool IsComplete => trackTime >= animationEnd - animationStart;

		internal void RaiseOwn(AnimationState.Kind kind)
		{
			switch (kind)
			{
				case AnimationState.Kind.Start: Start?.Invoke(this); break;
				case AnimationState.Kind.Interrupt: Interrupt?.Invoke(this); break;
				case AnimationState.Kind.End: End?.Invoke(this); break;
				case AnimationState.Kind.Dispose: Dispose?.Invoke(this); break;
				case AnimationState.Kind.Complete: Complete?.Invoke(this); break;
			}
		}
		internal void RaiseOwn(Event e) => Event?.Invoke(this, e);

		public override string ToString() => animation == null ? "<none>" : animation.name;
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);
		internal enum Kind { Start, Interrupt, End, Dispose, Complete }

		public event TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
		public event TrackEntryEventDelegate Event;

		readonly ExposedList<TrackEntry> tracks = new ExposedList<TrackEntry>();

		public AnimationState(AnimationStateData data) { Data = data ?? throw new ArgumentNullException(nameof(data)); }

		public AnimationStateData Data { get; }
		public float TimeScale { get; set; } = 1f;
		public ExposedList<TrackEntry> Tracks => tracks;

		public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks.Items[trackIndex] : null;

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) => SetAnimation(trackIndex, Data.SkeletonData.FindAnimation(animationName), loop);

		/// <summary>Replaces what the track plays (the old entry and its queue end) and starts the animation at once.</summary>
		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			if (animation == null) throw new ArgumentNullException(nameof(animation));
			// DefaultMix is ignored and nothing crossfades: the old entry gets Interrupt, End and
			// Dispose at once, whereas the Spine runtime keeps it mixing out and raises its End
			// only after the mix.
			TrackEntry current = Expand(trackIndex);
			if (current != null)
			{
				DisposeQueue(current);
				Raise(current, Kind.Interrupt);
				Raise(current, Kind.End);
				Raise(current, Kind.Dispose);
			}
			TrackEntry entry = NewEntry(trackIndex, animation, loop);
			tracks.Items[trackIndex] = entry;
			Raise(entry, Kind.Start);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) => AddAnimation(trackIndex, Data.SkeletonData.FindAnimation(animationName), loop, delay);

		/// <summary>Queues the animation after the track's last entry; a delay of 0 or less counts from that entry's end.</summary>
		public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
		{
			if (animation == null) throw new ArgumentNullException(nameof(animation));
			TrackEntry last = Expand(trackIndex);
			if (last == null)
			{
				TrackEntry first = SetAnimation(trackIndex, animation, loop);
				first.delay = Math.Max(0f, delay);
				return first;
			}
			while (last.next != null) last = last.next;
			TrackEntry entry = NewEntry(trackIndex, animation, loop);
			// Unlike the Spine runtime, a delay of 0 or less adds just one pass of the last entry,
			// however many passes a looping entry has already played, and no mix duration is taken
			// off.
			entry.delay = delay <= 0f ? Math.Max(0f, delay + last.animationEnd - last.animationStart) : delay;
			last.next = entry;
			return entry;
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
			tracks.Clear();
		}

		public void ClearTrack(int trackIndex)
		{
			TrackEntry current = GetCurrent(trackIndex);
			if (current == null) return;
			DisposeQueue(current);
			tracks.Items[trackIndex] = null;
			Raise(current, Kind.End);
			Raise(current, Kind.Dispose);
		}

		/// <summary>Advances every track by delta seconds (times TimeScale and the entry's own TimeScale), raising keyed events,
		/// Complete at the end of each pass, and moving on to queued entries when due.</summary>
		public void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry current = tracks.Items[i];
				if (current == null) continue;
				float d = delta * current.timeScale;
				if (current.delay > 0f)
				{
					current.delay -= d;
					if (current.delay > 0f) continue;
					d = -current.delay;
					current.delay = 0f;
				}
				float from = current.trackTime;
				current.trackTime += d;
				// Keyed events and Complete are raised here in Update as track time moves, while
				// the Spine runtime collects them during Apply and raises them there.
				Pass(current, from);
				TrackEntry next = current.next;
				if (next != null && tracks.Items[i] == current && current.trackTime >= next.delay)
				{
					float over = current.trackTime - next.delay;
					current.next = null;
					Raise(current, Kind.End);
					Raise(current, Kind.Dispose);
					next.delay = 0f;
					tracks.Items[i] = next;
					Raise(next, Kind.Start);
					next.trackTime = over;
					Pass(next, 0f);
				}
			}
		}

		/// <summary>True when some track has an entry playing (past its delay).</summary>
		public bool Apply(Skeleton skeleton)
		{
			// Apply poses nothing in this stub, unlike the Spine runtime, which applies each
			// track's timelines to the skeleton; only the null check is kept.
			if (skeleton == null) throw new ArgumentNullException(nameof(skeleton));
			for (int i = 0; i < tracks.Count; i++)
				if (tracks.Items[i] != null && tracks.Items[i].delay <= 0f) return true;
			return false;
		}

		// Events keyed in [from, to) of track time, then the completions due by 'to'.
		void Pass(TrackEntry entry, float from)
		{
			float to = entry.trackTime, length = entry.animationEnd - entry.animationStart;
			foreach (Timeline timeline in entry.animation.timelines)
			{
				if (!(timeline is EventTimeline events)) continue;
				int k0 = entry.loop && length > 0f ? (int)Math.Floor(from / length) : 0, k1 = entry.loop && length > 0f ? (int)Math.Floor(to / length) : 0;
				for (int k = Math.Max(k0, k1 - 100); k <= k1; k++)
					foreach (Event e in events.Events)
					{
						if (e.time < entry.animationStart || e.time > entry.animationEnd) continue;
						float at = k * length + e.time - entry.animationStart;
						if (at >= from && at < to) { entry.RaiseOwn(e); Event?.Invoke(entry, e); }
					}
			}
			entry.animationLast = entry.AnimationTime;
			int due = !entry.loop ? (to >= length ? 1 : 0) : length > 0f ? (int)Math.Floor(to / length) : 1;
			if (due - entry.completions > 100) entry.completions = due - 100;
			while (entry.completions < due && tracks.Items[entry.trackIndex] == entry)
			{
				entry.completions++;
				Raise(entry, Kind.Complete);
			}
		}

		void DisposeQueue(TrackEntry entry)
		{
			for (TrackEntry n = entry.next; n != null; n = n.next) Raise(n, Kind.Dispose);
			entry.next = null;
		}

		TrackEntry Expand(int trackIndex)
		{
			while (tracks.Count <= trackIndex) tracks.Add(null);
			return tracks.Items[trackIndex];
		}

		static TrackEntry NewEntry(int trackIndex, Animation animation, bool loop)
			=> new TrackEntry { trackIndex = trackIndex, animation = animation, loop = loop, animationEnd = animation.duration };

		void Raise(TrackEntry entry, Kind kind)
		{
			entry.RaiseOwn(kind);
			switch (kind)
			{
				case Kind.Start: Start?.Invoke(entry); break;
				case Kind.Interrupt: Interrupt?.Invoke(entry); break;
				case Kind.End: End?.Invoke(entry); break;
				case Kind.Dispose: Dispose?.Invoke(entry); break;
				case Kind.Complete: Complete?.Invoke(entry); break;
			}
		}
	}
}
