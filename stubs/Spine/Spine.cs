// Stand-in for the Spine runtime (Spine and Spine.Unity): not Spine, only the members that this
// project calls. A SkeletonData is the placeholder for the missing art: named animations with a
// duration and timed events, skins and slots. Nothing is drawn; the state is kept for the screen.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class EventData
	{
		public string name;
		public string Name => name;
	}

	public class Event
	{
		public EventData Data;
		public float Time;

		public Event(float time, EventData data)
		{
			Time = time;
			Data = data;
		}
	}

	public class Animation
	{
		public string name;
		public float duration;
		public List<Event> events = new List<Event>();
		public string Name => name;
	}

	// An asset shared by every copy of its skeleton.
	public class SkeletonData : UnityEngine.Object
	{
		public List<Animation> animations = new List<Animation>();
		public List<string> skins = new List<string>();
		public List<string> slots = new List<string>();

		public Animation FindAnimation(string animationName)
			=> animations.Find(a => a.name == animationName) ?? throw new ArgumentException("Animation not found: " + animationName);
	}

	public class Skeleton
	{
		SkeletonData data;
		public string skin;
		public Dictionary<string, string> attachments = new Dictionary<string, string>();

		public Skeleton(SkeletonData data) => this.data = data;

		public void SetSkin(string skinName) => skin = data.skins.Contains(skinName) ? skinName : throw new ArgumentException("Skin not found: " + skinName);

		public void SetAttachment(string slotName, string attachmentName)
			=> attachments[data.slots.Contains(slotName) ? slotName : throw new ArgumentException("Slot not found: " + slotName)] = attachmentName;
	}

	public class TrackEntry
	{
		public Animation animation;
		public int TrackIndex;
		public float TimeScale = 1;
		internal bool loop;
		internal float trackTime, delay;
		internal TrackEntry next;
		public Animation Animation => animation;
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);
		public event TrackEntryDelegate Complete;
		public event TrackEntryEventDelegate Event;

		SkeletonData data;
		List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState(SkeletonData data) => this.data = data;

		public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

		// Replaces the track's entry and drops what was queued after it.
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
			=> SetEntry(trackIndex, data.FindAnimation(animationName), loop);

		public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
			=> SetEntry(trackIndex, new Animation { name = "<empty>" }, false);

		// A delay of 0 or less counts from the end of the last entry's animation (its current loop when it
		// loops), a delay above 0 from that entry's start.
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var last = GetCurrent(trackIndex);
			if (last == null) return SetAnimation(trackIndex, animationName, loop);
			while (last.next != null) last = last.next;
			float d = last.animation.duration;
			if (delay <= 0) delay += last.loop && d > 0 ? d * (1 + (int)(last.trackTime / d)) : Math.Max(d, last.trackTime);
			last.next = new TrackEntry { animation = data.FindAnimation(animationName), loop = loop, TrackIndex = trackIndex, delay = delay };
			return last.next;
		}

		TrackEntry SetEntry(int trackIndex, Animation animation, bool loop)
		{
			while (tracks.Count <= trackIndex) tracks.Add(null);
			return tracks[trackIndex] = new TrackEntry { animation = animation, loop = loop, TrackIndex = trackIndex };
		}

		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
				if (tracks[i] != null) UpdateTrack(tracks[i], delta);
		}

		// Raises the events and completions passed, while the entry stays current, then moves on to the
		// next entry once it is due.
		void UpdateTrack(TrackEntry entry, float delta)
		{
			float from = entry.trackTime, to = from + delta * entry.TimeScale, d = entry.animation.duration;
			entry.trackTime = to;
			for (int k = (int)(from / Math.Max(d, 1e-6f)); d > 0 && k <= (entry.loop ? (int)(to / d) : 0); k++)
			{
				foreach (var e in entry.animation.events)
				{
					if (from >= k * d + e.Time || k * d + e.Time > to) continue;
					Event?.Invoke(entry, e);
					if (tracks[entry.TrackIndex] != entry) return;
				}
				if (from >= (k + 1) * d || (k + 1) * d > to) continue;
				Complete?.Invoke(entry);
				if (tracks[entry.TrackIndex] != entry) return;
			}
			var next = entry.next;
			if (next == null || to < next.delay) return;
			next.trackTime = to - next.delay;
			tracks[entry.TrackIndex] = next;
		}
	}
}

namespace Spine.Unity
{
	public class SpineSkin : Attribute { }
	public class SpineAnimation : Attribute { }
	public class SpineSlot : Attribute { }

	public class SpineAttachment : Attribute
	{
		public SpineAttachment(bool currentSkinOnly, bool returnAttachmentPath, bool placeholdersOnly, string slotField) { }
	}

	// What SkeletonGraphic and SkeletonAnimation share: the data, the starting animation (played once) and skin set
	// by the scene, and the state built when awoken.
	public class SkeletonComponent : MonoBehaviour
	{
		public SkeletonData skeletonData;
		public string startingAnimation;
		public string initialSkinName;
		public Spine.AnimationState AnimationState { get; private set; }
		public Skeleton Skeleton { get; private set; }

		void Awake()
		{
			Skeleton = new Skeleton(skeletonData);
			AnimationState = new Spine.AnimationState(skeletonData);
			if (!string.IsNullOrEmpty(initialSkinName)) Skeleton.SetSkin(initialSkinName);
			if (!string.IsNullOrEmpty(startingAnimation)) AnimationState.SetAnimation(0, startingAnimation, false);
		}
	}

	public class SkeletonGraphic : SkeletonComponent
	{
		public bool freeze;

		void Update()
		{
			if (!freeze) AnimationState.Update(UnityEngine.Time.deltaTime);
		}
	}

	public class SkeletonAnimation : SkeletonComponent
	{
		public Spine.AnimationState state => AnimationState;
		public Skeleton skeleton => Skeleton;

		public void Update(float deltaTime) => AnimationState.Update(deltaTime);
		void Update() => Update(UnityEngine.Time.deltaTime);
	}
}
