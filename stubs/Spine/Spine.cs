// Stand-in for the Spine runtime (namespace Spine): skeleton data, skins and an AnimationState whose tracks play, queue and complete as time is fed to Update.
// No skeleton files are read: any animation or skin name is found (animations last Animation.DefaultDuration seconds unless set), events fire only where an Animation lists them.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class ExposedList<T> : List<T>
	{
		/// <summary>
		/// Each read builds a new array of exactly Count items, so writing into it leaves the list
		/// unchanged. In the runtime, Items is the list's own backing array, which may be longer
		/// than Count.
		/// </summary>
		public T[] Items { get { return ToArray(); } }
	}

	public class Animation
	{
		public static float DefaultDuration = 1f;
		public Animation(string name, float duration) { Name = name; Duration = duration; }
		public string Name { get; private set; }
		public float Duration { get; set; }
		public readonly List<Event> Events = new List<Event>();
		public override string ToString() { return Name; }
	}

	public class EventData
	{
		public EventData(string name) { Name = name; }
		public string Name { get; private set; }
		public int Int { get; set; }
		public float Float { get; set; }
		public string String { get; set; }
		public override string ToString() { return Name; }
	}

	public class Event
	{
		public readonly EventData data;
		public Event(float time, EventData data) { Time = time; this.data = data; }
		public EventData Data { get { return data; } }
		public float Time { get; private set; }
		public int Int { get; set; }
		public float Float { get; set; }
		public string String { get; set; }
		public override string ToString() { return data.Name; }
	}

	public class Skin
	{
		public Skin(string name) { Name = name; }
		public string Name { get; private set; }
		public override string ToString() { return Name; }
	}

	public class SkeletonData
	{
		public string Name { get; set; }
		public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();
		public ExposedList<Skin> Skins { get; } = new ExposedList<Skin>();
		public ExposedList<EventData> Events { get; } = new ExposedList<EventData>();
		public Skin DefaultSkin { get { return FindSkin("default"); } }

		public Animation FindAnimation(string animationName)
		{
			// A null name gives null in this stub, while the runtime's FindAnimation throws
			// ArgumentNullException.
			if (string.IsNullOrEmpty(animationName)) { return null; }
			Animation found = Animations.Find(a => a.Name == animationName);
			if (found == null) { Animations.Add(found = new Animation(animationName, Animation.DefaultDuration)); }
			return found;
		}

		public Skin FindSkin(string skinName)
		{
			if (string.IsNullOrEmpty(skinName)) { return null; }
			Skin found = Skins.Find(s => s.Name == skinName);
			if (found == null) { Skins.Add(found = new Skin(skinName)); }
			return found;
		}

		public EventData FindEvent(string eventDataName)
		{
			if (string.IsNullOrEmpty(eventDataName)) { return null; }
			EventData found = Events.Find(e => e.Name == eventDataName);
			if (found == null) { Events.Add(found = new EventData(eventDataName)); }
			return found;
		}
	}

	public class Skeleton
	{
		public Skeleton(SkeletonData data) { Data = data; }
		public SkeletonData Data { get; private set; }
		public Skin Skin { get; set; }
		public bool FlipX { get; set; }
		public bool FlipY { get; set; }
		public void SetSkin(string skinName)
		{
			Skin skin = Data.FindSkin(skinName);
			if (skin == null) { throw new ArgumentException("Skin not found: " + skinName, "skinName"); }
			SetSkin(skin);
		}
		/// <summary>
		/// Only the reference is stored here. The runtime also changes the slots' attachments to
		/// match the new skin.
		/// </summary>
		public void SetSkin(Skin newSkin) { Skin = newSkin; }
		public float R = 1, G = 1, B = 1, A = 1;
	}

	public class AnimationStateData
	{
		public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
		public SkeletonData SkeletonData { get; private set; }
		public float DefaultMix { get; set; }
	}

	public class TrackEntry
	{
		public float trackTime;
		internal bool applied;
		public Animation Animation { get; internal set; }
		public int TrackIndex { get; internal set; }
		public bool Loop { get; set; }
		public float Delay { get; set; }
		public float TrackTime { get { return trackTime; } set { trackTime = value; } }
		public float TimeScale { get; set; } = 1f;
		public float AnimationStart { get; set; }
		public float AnimationEnd { get; set; }
		public float AnimationTime
		{
			get
			{
				float duration = AnimationEnd - AnimationStart;
				if (!Loop || duration <= 0) { return Math.Min(trackTime + AnimationStart, AnimationEnd); }
				return AnimationStart + trackTime % duration;
			}
		}
		public TrackEntry Next { get; internal set; }
		public bool IsComplete { get { return trackTime >= AnimationEnd - AnimationStart; } }

		public event AnimationState.TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
		public event AnimationState.TrackEntryEventDelegate Event;

		internal void OnStart() { Start?.Invoke(this); }
		internal void OnInterrupt() { Interrupt?.Invoke(this); }
		internal void OnEnd() { End?.Invoke(this); }
		internal void OnDispose() { Dispose?.Invoke(this); }
		internal void OnComplete() { Complete?.Invoke(this); }
		internal void OnEvent(Spine.Event e) { Event?.Invoke(this, e); }
		public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);
		public event TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
		public event TrackEntryEventDelegate Event;

		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState(AnimationStateData data) { Data = data; }
		public AnimationStateData Data { get; private set; }
		public float TimeScale { get; set; } = 1f;
		public ExposedList<TrackEntry> Tracks { get { var list = new ExposedList<TrackEntry>(); list.AddRange(tracks); return list; } }

		public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) { return SetAnimation(trackIndex, Find(animationName), loop); }
		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			if (animation == null) { throw new ArgumentNullException("animation"); }
			TrackEntry current = GetCurrent(trackIndex);
			if (current != null) { DisposeNext(current); }
			TrackEntry entry = NewEntry(trackIndex, animation, loop);
			SetCurrent(trackIndex, entry, true);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) { return AddAnimation(trackIndex, Find(animationName), loop, delay); }
		public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
		{
			if (animation == null) { throw new ArgumentNullException("animation"); }
			TrackEntry last = GetCurrent(trackIndex);
			while (last != null && last.Next != null) { last = last.Next; }
			TrackEntry entry = NewEntry(trackIndex, animation, loop);
			if (last == null) { SetCurrent(trackIndex, entry, true); }
			else
			{
				last.Next = entry;
				if (delay <= 0)
				{
					float duration = last.AnimationEnd - last.AnimationStart;
					delay += duration <= 0 ? 0 : last.Loop ? duration * (1 + (int)(last.trackTime / duration)) : duration;
				}
			}
			entry.Delay = delay;
			return entry;
		}

		public void ClearTracks() { for (int i = 0; i < tracks.Count; i++) { ClearTrack(i); } }
		public void ClearTrack(int trackIndex)
		{
			TrackEntry current = GetCurrent(trackIndex);
			if (current == null) { return; }
			tracks[trackIndex] = null;
			DisposeNext(current);
			current.OnEnd(); End?.Invoke(current);
			current.OnDispose(); Dispose?.Invoke(current);
		}

		/// <summary>
		/// Animation events and Complete are raised here, during Update, so in this stub they fire
		/// even if Apply is never called. The runtime raises them while Apply poses the skeleton.
		/// </summary>
		public void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry current = tracks[i];
				if (current == null) { continue; }
				float d = delta * current.TimeScale;
				if (current.Delay > 0)
				{
					current.Delay -= d;
					if (current.Delay > 0) { continue; }
					d = -current.Delay;
					current.Delay = 0;
				}
				Advance(current, d);
				for (TrackEntry next = current.Next; next != null && tracks[i] == current && current.trackTime >= next.Delay; next = current.Next)
				{
					float over = current.trackTime - next.Delay;
					current.Next = null;
					next.Delay = 0;
					SetCurrent(i, next, true);
					current = next;
					Advance(current, over);
				}
			}
		}

		/// <summary>
		/// This does nothing in this stub. The runtime poses the skeleton's bones, slots and
		/// attachments from the current tracks.
		/// </summary>
		public void Apply(Skeleton skeleton) { }

		Animation Find(string animationName)
		{
			Animation animation = Data.SkeletonData.FindAnimation(animationName);
			if (animation == null) { throw new ArgumentException("Animation not found: " + animationName, "animationName"); }
			return animation;
		}

		TrackEntry NewEntry(int trackIndex, Animation animation, bool loop)
		{
			return new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop, AnimationEnd = animation.Duration };
		}

		/// <summary>
		/// The entry being replaced gets End and Dispose at once, with no crossfade, so DefaultMix
		/// is never used. The runtime mixes out of an entry that was already applied, and raises
		/// its End only when the mix is done.
		/// </summary>
		void SetCurrent(int index, TrackEntry entry, bool interrupt)
		{
			while (tracks.Count <= index) { tracks.Add(null); }
			TrackEntry from = tracks[index];
			tracks[index] = entry;
			if (from != null && interrupt) { from.OnInterrupt(); Interrupt?.Invoke(from); }
			entry.OnStart(); Start?.Invoke(entry);
			if (from != null)
			{
				from.OnEnd(); End?.Invoke(from);
				from.OnDispose(); Dispose?.Invoke(from);
			}
		}

		void DisposeNext(TrackEntry entry)
		{
			for (TrackEntry next = entry.Next; next != null; next = next.Next) { next.OnDispose(); Dispose?.Invoke(next); }
			entry.Next = null;
		}

		void Advance(TrackEntry entry, float delta)
		{
			float from = entry.trackTime, to = from + delta;
			bool first = !entry.applied;
			entry.applied = true;
			entry.trackTime = to;
			float duration = entry.AnimationEnd - entry.AnimationStart;
			if (duration <= 0)
			{
				if (first || entry.Loop) { RaiseComplete(entry); }
				return;
			}
			int firstCycle = (int)(from / duration), lastCycle = entry.Loop ? (int)(to / duration) : 0;
			if (lastCycle - firstCycle > 100) { firstCycle = lastCycle - 100; }
			for (int cycle = firstCycle; cycle <= lastCycle; cycle++)
			{
				float start = cycle * duration;
				foreach (Spine.Event e in entry.Animation.Events.ToArray())
				{
					float at = start + e.Time - entry.AnimationStart;
					if (e.Time < entry.AnimationStart || e.Time > entry.AnimationEnd) { continue; }
					if ((at > from || (first && at == from)) && at <= to) { entry.OnEvent(e); Event?.Invoke(entry, e); }
				}
				float end = start + duration;
				if (end > from && end <= to) { RaiseComplete(entry); }
			}
		}

		void RaiseComplete(TrackEntry entry) { entry.OnComplete(); Complete?.Invoke(entry); }
	}
}
