// Stand-in for the Spine runtime (spine-csharp 3.x; not available here): skeleton data, skins, animations and
// an AnimationState that plays track entries in time, without bones or meshes. Members are public where the
// game reads spine-csharp's internal fields (data, skins, animations, name, duration, animation, skeletonData).
using System;
using System.Collections.Generic;

namespace Spine
{
	public class Skin
	{
		public string name;
		public string Name { get { return name; } }

		public Skin (string name)
		{
			this.name = name;
		}
	}

	public class Animation
	{
		public string name;
		public float duration;
		public float Duration { get { return duration; } }

		public Animation (string name, float duration)
		{
			this.name = name;
			this.duration = duration;
		}
	}

	public class SkeletonData
	{
		public List<Skin> skins = new List<Skin> ();
		public List<Animation> animations = new List<Animation> ();

		public Skin FindSkin (string skinName)
		{
			return skins.Find (s => s.name == skinName);
		}

		public Animation FindAnimation (string animationName)
		{
			return animations.Find (a => a.name == animationName);
		}
	}

	public class Skeleton
	{
		public SkeletonData data;
		public Skin Skin;
		public bool FlipX, FlipY;
		// slot name -> attachment name, as SetAttachment left it
		public Dictionary<string, string> attachments = new Dictionary<string, string> ();

		public Skeleton (SkeletonData data)
		{
			this.data = data;
			Skin = data.FindSkin ("default");
		}

		public void SetSkin (string skinName)
		{
			Skin skin = data.FindSkin (skinName);
			if (skin == null) throw new ArgumentException ("Skin not found: " + skinName);
			Skin = skin;
		}

		public void SetAttachment (string slotName, string attachmentName)
		{
			attachments [slotName] = attachmentName;
		}
	}

	public class AnimationStateData
	{
		public SkeletonData skeletonData;
		public float DefaultMix;

		public AnimationStateData (SkeletonData skeletonData)
		{
			this.skeletonData = skeletonData;
		}
	}

	public class TrackEntry
	{
		public Animation animation;
		public bool Loop;
		public float Delay, Time, EndTime, TimeScale = 1f;
		internal TrackEntry next;
		internal float elapsed; // play time since the entry became current

		internal bool IsComplete {
			get { return TimeScale >= 0 ? Time >= EndTime : Time <= EndTime; }
		}
	}

	public class AnimationState
	{
		readonly List<TrackEntry> tracks = new List<TrackEntry> ();
		public AnimationStateData Data { get; private set; }
		public float TimeScale = 1f;

		public AnimationState (AnimationStateData data)
		{
			Data = data;
		}

		public TrackEntry GetCurrent (int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks [trackIndex] : null;
		}

		TrackEntry NewEntry (string animationName, bool loop)
		{
			Animation animation = Data.skeletonData.FindAnimation (animationName);
			if (animation == null) throw new ArgumentException ("Animation not found: " + animationName);
			return new TrackEntry { animation = animation, Loop = loop, EndTime = animation.duration };
		}

		// Replaces the track's current entry and drops whatever was queued after it.
		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = NewEntry (animationName, loop);
			while (tracks.Count <= trackIndex) tracks.Add (null);
			tracks [trackIndex] = entry;
			return entry;
		}

		// Queues after the last entry of the track. As in Spine 3.x, delay counts from the start of that entry;
		// delay <= 0 means its end (minus the mix) plus delay.
		public TrackEntry AddAnimation (int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry last = GetCurrent (trackIndex);
			if (last == null) return SetAnimation (trackIndex, animationName, loop);
			while (last.next != null) last = last.next;
			TrackEntry entry = NewEntry (animationName, loop);
			if (delay <= 0) delay += last.EndTime - Data.DefaultMix;
			entry.Delay = Math.Max (0f, delay);
			last.next = entry;
			return entry;
		}

		public void Update (float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry current = tracks [i];
				if (current == null) continue;
				float step = delta * Math.Abs (current.TimeScale);
				current.Time += delta * current.TimeScale;
				current.elapsed += step;
				TrackEntry next = current.next;
				if (next != null) {
					if (current.elapsed >= next.Delay) {
						// the queued entry starts, carrying the time that ran past its start
						next.Time += (current.elapsed - next.Delay) * next.TimeScale;
						next.elapsed = current.elapsed - next.Delay;
						tracks [i] = next;
					}
				} else if (!current.Loop && current.IsComplete) {
					tracks [i] = null; // a finished one-shot clears the track
				}
			}
		}
	}
}
