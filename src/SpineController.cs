/*
 * Wraps a Spine SkeletonAnimation found on this object or its children. Awake caches its skin and
 * animation names once and turns off shadows, reflection probes and light probes on its
 * MeshRenderer. Animations run on track 0, either replacing the current one or queued after it,
 * and play backwards by reversing the time scale and swapping start and end times. Skin changes
 * set the initial skin name and rebuild through Reload.
 */
using UnityEngine;
using System.Collections.Generic;

using Spine.Unity;
using Spine;


public class SpineController : MonoBehaviour
{
  /// <summary>
  /// Filled once by OnInit and never refreshed afterwards, even after Reload.
  /// </summary>
  List<string> _skinNames = new List<string>();
  List<string> _animationNames = new List<string>();

  public SkeletonAnimation skeletonAnimation {get; private set; } 

  public int sortingOrder 
  {
      get { return skeletonAnimation.GetComponent<MeshRenderer>().sortingOrder; }
      set { skeletonAnimation.GetComponent<MeshRenderer>().sortingOrder = value; }
  }

  public string sortingLayer 
  {
      get { return skeletonAnimation.GetComponent<MeshRenderer>().sortingLayerName; }
      set { skeletonAnimation.GetComponent<MeshRenderer>().sortingLayerName = value; }
  }


  public List<string> skinNames
  {
	get { return _skinNames;}
  }

  public List<Skin> skins
  {
  	get { return skeletonAnimation.skeleton.data.skins; }
  }

  public List<string> animationNames
  {
	get { return _animationNames;}
  }

  public List<Spine.Animation> animations
  {
  	get { return skeletonAnimation.skeleton.data.animations; }
  }


  private bool _hasLighting;
  public bool hasLighting
  {
	set
	{
		_hasLighting = value;
		this.updateLighting();
	}

	get { return _hasLighting; }
  }

  public Spine.Animation currentAnimation
  {
  	get
  	{
	  Spine.TrackEntry track = this.skeletonAnimation.state.GetCurrent(0);
	  return track != null ? track.animation : null;
    }
  }


  private bool didInit = false;
  void OnInit()
  {
    if(!didInit)
    {
      didInit = true;
      // Searches this object first, then its children; if neither has a SkeletonAnimation, the
      // skins read below throws.
      if(skeletonAnimation == null)
      {
        SkeletonAnimation anim = GetComponent<SkeletonAnimation>();
        if(anim == null)
        {
          anim = GetComponentInChildren<SkeletonAnimation>();
        }

        this.skeletonAnimation = anim;
      }
       
      List<Skin> sk = this.skeletonAnimation.skeleton.data.skins;
      foreach(Skin s in sk)
      {
        this._skinNames.Add(s.name);
      }



      List<Spine.Animation> ani = this.skeletonAnimation.skeleton.data.animations;
      foreach(Spine.Animation a in ani)
      {
        this._animationNames.Add(a.name);
      }


      MeshRenderer meshRenderer = skeletonAnimation.GetComponent<MeshRenderer>();
      meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
      meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
      meshRenderer.receiveShadows = false;
      meshRenderer.useLightProbes = false;
      this.updateLighting();
    }
  }
  
  void Awake()
  {
    OnInit();
  }


  void updateLighting()
  {
  }



  public bool FlipX
  {
    set
    {
      if( this.skeletonAnimation.skeleton.FlipX != value){
        this.skeletonAnimation.skeleton.FlipX = value;
      }
    }

    get {return this.skeletonAnimation.skeleton.FlipX;}
  }

  public bool FlipY
  {
    set
    {
      if( this.skeletonAnimation.skeleton.FlipY != value){
        this.skeletonAnimation.skeleton.FlipY = value;
      }
    }

    get {return this.skeletonAnimation.skeleton.FlipY;}
  }



  /// <summary>
  /// Logs and returns null when the name is not in the cached list; otherwise it returns the new
  /// entry with its direction set.
  /// </summary>
  public Spine.TrackEntry RunAnimation(string animationName, bool isLoop = true, bool playBackwards = false, bool clear = true)
  {
    if(animationNames.Contains(animationName))
    {
    	TrackEntry track = this.skeletonAnimation.state.GetCurrent(0);
    	// Read before the new entry exists, so when clear is false the queued animation gets the
    	// current entry's EndTime as its delay.
    	float currentEnd = track != null ? track.EndTime : 0;

    	Spine.Animation animation = this.skeletonAnimation.state.Data.skeletonData.FindAnimation(animationName);


    	TrackEntry entry = clear ? this.skeletonAnimation.state.SetAnimation(0, animationName, isLoop) : this.skeletonAnimation.state.AddAnimation(0, animationName, isLoop, currentEnd);
    	entry.TimeScale = playBackwards ? -1f : 1f;
    	// A backwards 2-second animation starts at 2 and ends at 0 with time scale -1, while a
    	// forwards one runs from 0 to 2.
    	entry.Time = animation.Duration * (playBackwards ? 1f : 0f);
    	entry.EndTime = animation.Duration * (playBackwards ? 0f : 1f);
    	return entry;
    }else{
      Debug.Log("Animation not found: " + animationName);
    }
    return null;
  }

  public void RunAnimationOnce(string animationName, string defaultAnimation)
  {
    this.RunAnimation(animationName, false);
    // Queued without clearing, so the looping default takes over once the one-shot ends.
    this.RunAnimation(defaultAnimation, true, false, false);
  }

  public void SetSpeed(float speed)
  {
    // Scales every track of this SkeletonAnimation, not one entry.
    skeletonAnimation.timeScale = speed;
  }




  public void SetSkin(string skinName)
  {
    if(skinNames.Contains(skinName)){
      // Takes effect only through the rebuild in Reload; an unknown name just logs.
      skeletonAnimation.initialSkinName = skinName;

      Reload ();
    }else{
      Debug.Log("Skin not found: " + skinName);
    }
  }

  public void SetSkinAtIndex(int index)
  {
  	List<Skin> ss = this.skeletonAnimation.skeleton.data.skins;
  	// An index outside the skeleton data's skin list throws.
  	Skin s = ss[index];
  	this.SetSkin(s.Name);
  }

  public void SetAtttachment(string slotName, string attachmentName)
  {
  	this.skeletonAnimation.skeleton.SetAttachment(slotName, attachmentName);
  }

  public void Reload()
  {
	  if(skeletonAnimation.skeletonDataAsset != null){
	    if(skeletonAnimation.skeletonDataAsset.atlasAssets != null){
	      // Atlases and the data asset are reset before the component itself, so the component
	      // reset comes last.
	      foreach(AtlasAsset a in skeletonAnimation.skeletonDataAsset.atlasAssets){
	        a.Reset();
	      }
	    }
	    skeletonAnimation.skeletonDataAsset.Reset();
	  }
	    skeletonAnimation.Reset();
  }

}
