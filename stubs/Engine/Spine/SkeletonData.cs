// Stand-in for the Spine runtime's data model (ExposedList, Animation, timelines, events, slots, skins, SkeletonData, Skeleton): kept by name; nothing is posed or drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
	public class ExposedList<T> : IEnumerable<T>
	{
		public T[] Items;
		public int Count;

		public ExposedList(int capacity = 4) { Items = new T[Math.Max(1, capacity)]; }
		public ExposedList(IEnumerable<T> items) : this() { foreach (T item in items) Add(item); }

		public void Add(T item)
		{
			if (Count == Items.Length) Array.Resize(ref Items, Items.Length * 2);
			Items[Count++] = item;
		}

		public void Clear() { Array.Clear(Items, 0, Count); Count = 0; }

		public Enumerator GetEnumerator() => new Enumerator(this);
		IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		public struct Enumerator : IEnumerator<T>
		{
			readonly ExposedList<T> list;
			int index;
			internal Enumerator(ExposedList<T> list) { this.list = list; index = -1; }
			public T Current => list.Items[index];
			object IEnumerator.Current => Current;
			public bool MoveNext() => ++index < list.Count;
			public void Reset() => index = -1;
			public void Dispose() { }
		}
	}

	public interface Timeline { }

	public class Animation
	{
		public string name;
		public ExposedList<Timeline> timelines;
		public float duration;

		public Animation(string name, ExposedList<Timeline> timelines, float duration)
		{
			this.name = name;
			this.timelines = timelines ?? new ExposedList<Timeline>();
			this.duration = duration;
		}

		public Animation(Animation other) : this(other.name, other.timelines, other.duration) { }

		public string Name => name;
		public ExposedList<Timeline> Timelines { get => timelines; set => timelines = value; }
		public float Duration { get => duration; set => duration = value; }
		public override string ToString() => name;
	}

	public class EventData
	{
		public EventData(string name) { Name = name; }
		public string Name { get; }
		public int Int { get; set; }
		public float Float { get; set; }
		public string String { get; set; }
	}

	public class Event
	{
		public EventData data;
		public float time;
		public int intValue;
		public float floatValue;
		public string stringValue;

		public Event(float time, EventData data) { this.time = time; this.data = data; intValue = data.Int; floatValue = data.Float; stringValue = data.String; }

		public EventData Data => data;
		public float Time => time;
		public int Int { get => intValue; set => intValue = value; }
		public override string ToString() => data.Name;
	}

	/// <summary>Events keyed at times of an animation; AnimationState raises them as they fall due.</summary>
	public class EventTimeline : Timeline
	{
		public Event[] Events { get; }
		public EventTimeline(params Event[] events) { Events = events.OrderBy(e => e.time).ToArray(); }
	}

	public class Attachment
	{
		public Attachment(string name) { Name = name; }
		public string Name { get; }
		public override string ToString() => Name;
	}

	public class SlotData
	{
		public string name;
		/// <summary>Attachment shown in the setup pose.</summary>
		public string attachmentName;
		public SlotData(int index, string name) { Index = index; this.name = name; }
		public int Index { get; }
		public string Name => name;
		public string AttachmentName { get => attachmentName; set => attachmentName = value; }
	}

	public class Slot
	{
		public SlotData data;
		public Attachment attachment;
		public Slot(SlotData data) { this.data = data; }
		public SlotData Data => data;
		public Attachment Attachment { get => attachment; set => attachment = value; }
	}

	public class Skin
	{
		public string name;
		readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();
		public Skin(string name) { this.name = name; }
		public string Name => name;
		public void AddAttachment(int slotIndex, string name, Attachment attachment) => attachments[(slotIndex, name)] = attachment;
		public Attachment GetAttachment(int slotIndex, string name) => attachments.TryGetValue((slotIndex, name), out Attachment a) ? a : null;
		public override string ToString() => name;
	}

	public class SkeletonData
	{
		/// <summary>Length given to an animation that is asked for by name and that the data does not have.</summary>
		public const float DefaultAnimationDuration = 1f;

		public string name;
		public ExposedList<SlotData> slots = new ExposedList<SlotData>();
		public ExposedList<Skin> skins = new ExposedList<Skin>();
		public Skin defaultSkin;
		public ExposedList<EventData> events = new ExposedList<EventData>();
		public ExposedList<Animation> animations = new ExposedList<Animation>();
		IList combined;

		public string Name { get => name; set => name = value; }
		public ExposedList<SlotData> Slots => slots;
		public ExposedList<Skin> Skins => skins;
		public Skin DefaultSkin { get => defaultSkin; set => defaultSkin = value; }
		public ExposedList<EventData> Events => events;
		public ExposedList<Animation> Animations => animations;

		/// <summary>
		/// The animations as instances of the game's own Animation subclass, in a List of that subclass (the game's runtime
		/// kept this list); typed dynamic so that it converts to the game's list type.
		/// </summary>
		public dynamic CombinedAnimations
		{
			get
			{
				if (combined == null)
				{
					combined = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ElementType));
					foreach (Animation a in animations) combined.Add(Combined(a));
				}
				return combined;
			}
		}

		static Type combinedType;
		static Type CombinedType => combinedType ??= AppDomain.CurrentDomain.GetAssemblies()
			.Where(a => a.GetReferencedAssemblies().Any(r => r.Name == typeof(Animation).Assembly.GetName().Name))
			.SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
			.FirstOrDefault(t => t.IsSubclassOf(typeof(Animation)) && !t.IsAbstract && t.GetConstructor(new[] { typeof(Animation) }) != null);

		static Type ElementType => CombinedType ?? typeof(Animation);

		object Combined(Animation a)
		{
			Type element = combined.GetType().GetGenericArguments()[0];
			return element == typeof(Animation) ? a : Activator.CreateInstance(element, a);
		}

		public SlotData FindSlot(string slotName) => slots.FirstOrDefault(s => s.name == slotName);
		public EventData FindEvent(string eventDataName) => events.FirstOrDefault(e => e.Name == eventDataName);

		/// <summary>The animation of that name; one the data lacks is made on demand, DefaultAnimationDuration long.</summary>
		public Animation FindAnimation(string animationName)
		{
			if (animationName == null) throw new ArgumentNullException(nameof(animationName));
			Animation a = animations.FirstOrDefault(x => x.name == animationName);
			if (a != null) return a;
			// The Spine runtime's FindAnimation gives null for a name the data lacks; this stub
			// adds the animation instead, so SetAnimation by name never fails on an unknown name.
			a = new Animation(animationName, new ExposedList<Timeline>(), DefaultAnimationDuration);
			animations.Add(a);
			combined?.Add(Combined(a));
			return a;
		}

		/// <summary>The skin of that name; one the data lacks is made on demand (empty), as animations are.</summary>
		public Skin FindSkin(string skinName)
		{
			Skin s = skins.FirstOrDefault(x => x.name == skinName);
			// Where the Spine runtime's FindSkin gives null, this stub adds an empty skin of that
			// name.
			if (s == null) skins.Add(s = new Skin(skinName));
			return s;
		}
	}

	public class Skeleton
	{
		public SkeletonData data;
		public ExposedList<Slot> slots = new ExposedList<Slot>();
		public Skin skin;

		public Skeleton(SkeletonData data)
		{
			this.data = data ?? throw new ArgumentNullException(nameof(data));
			foreach (SlotData sd in data.slots) slots.Add(new Slot(sd));
		}

		public SkeletonData Data => data;
		public ExposedList<Slot> Slots => slots;
		public Skin Skin { get => skin; set => SetSkin(value); }

		public Slot FindSlot(string slotName) => slots.FirstOrDefault(s => s.data.name == slotName);

		/// <summary>
		/// A skin name the data lacks throws an ArgumentException in the Spine runtime; here
		/// FindSkin makes the skin, so this never fails on the name.
		/// </summary>
		public void SetSkin(string skinName) => SetSkin(data.FindSkin(skinName));

		/// <summary>Each slot's attachment (the setup one when there was no skin) is swapped for the new skin's of the same name.</summary>
		public void SetSkin(Skin newSkin)
		{
			if (newSkin != null)
				foreach (Slot s in slots)
				{
					string n = skin == null ? s.data.attachmentName : s.attachment?.Name;
					if (n != null && newSkin.GetAttachment(s.data.Index, n) is Attachment a) s.attachment = a;
				}
			skin = newSkin;
		}

		public void SetSlotsToSetupPose()
		{
			foreach (Slot s in slots) s.attachment = s.data.attachmentName == null ? null : GetAttachment(s.data.Index, s.data.attachmentName);
		}

		/// <summary>
		/// The Spine runtime also puts every bone back to its setup pose here; this stub has no
		/// bones, so only slot attachments are reset.
		/// </summary>
		public void SetToSetupPose() => SetSlotsToSetupPose();

		public Attachment GetAttachment(string slotName, string attachmentName)
		{
			SlotData sd = data.FindSlot(slotName);
			return sd == null ? null : GetAttachment(sd.Index, attachmentName);
		}

		/// <summary>From the skin, else the data's default skin; one neither has is made on demand, so names always resolve.</summary>
		public Attachment GetAttachment(int slotIndex, string attachmentName)
			=> skin?.GetAttachment(slotIndex, attachmentName) ?? data.defaultSkin?.GetAttachment(slotIndex, attachmentName) ?? new Attachment(attachmentName);

		public void SetAttachment(string slotName, string attachmentName)
		{
			Slot s = FindSlot(slotName) ?? throw new Exception("Slot not found: " + slotName);
			// The Spine runtime throws when the slot has no such attachment; here GetAttachment
			// always gives one, so only an unknown slot throws.
			s.attachment = attachmentName == null ? null : GetAttachment(s.data.Index, attachmentName);
		}
	}
}
