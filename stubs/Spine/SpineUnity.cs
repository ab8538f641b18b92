// Stand-in for spine-unity 3.x (not available here): SkeletonAnimation builds its skeleton and animation state
// from a SkeletonDataAsset (a Resources .asset listing skins and animations with durations) and advances the
// state every frame; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
	public class AtlasAsset : ScriptableObject
	{
		public void Reset ()
		{
			// no atlas pages are loaded, so there is nothing to drop
		}
	}

	public class SkeletonDataAsset : ScriptableObject
	{
		[Serializable]
		public class AnimationEntry
		{
			public string name;
			public float duration;
		}

		public List<string> skins = new List<string> ();
		public List<AnimationEntry> animations = new List<AnimationEntry> ();
		public AtlasAsset[] atlasAssets = new AtlasAsset[0];
		public float defaultMix;

		SkeletonData skeletonData;
		AnimationStateData stateData;

		public SkeletonData GetSkeletonData ()
		{
			if (skeletonData == null) {
				skeletonData = new SkeletonData ();
				foreach (string skin in skins) skeletonData.skins.Add (new Skin (skin));
				foreach (AnimationEntry a in animations) skeletonData.animations.Add (new Spine.Animation (a.name, a.duration));
			}
			return skeletonData;
		}

		public AnimationStateData GetAnimationStateData ()
		{
			if (stateData == null) stateData = new AnimationStateData (GetSkeletonData ()) { DefaultMix = defaultMix };
			return stateData;
		}

		// Drops the built data; the next use rebuilds it from the asset's lists (and the current defaultMix).
		public void Reset ()
		{
			skeletonData = null;
			stateData = null;
		}
	}

	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		public float timeScale = 1f;

		Skeleton _skeleton;
		Spine.AnimationState _state;

		public Skeleton skeleton { get { Initialize (); return _skeleton; } }
		public Spine.AnimationState state { get { Initialize (); return _state; } }

		void Initialize ()
		{
			if (_skeleton != null) return;
			if (skeletonDataAsset == null) {
				Debug.LogError ("Missing SkeletonData asset on " + name);
				return;
			}
			_skeleton = new Skeleton (skeletonDataAsset.GetSkeletonData ());
			if (!string.IsNullOrEmpty (initialSkinName) && initialSkinName != "default") _skeleton.SetSkin (initialSkinName);
			_state = new Spine.AnimationState (skeletonDataAsset.GetAnimationStateData ());
		}

		// Rebuilds the skeleton (with initialSkinName) and an empty animation state.
		public void Reset ()
		{
			_skeleton = null;
			_state = null;
			Initialize ();
		}

		void Awake ()
		{
			Initialize ();
		}

		void Update ()
		{
			if (_state != null) _state.Update (Time.deltaTime * timeScale);
		}
	}
}
