// Stand-in for NGUI's UIRect, UIWidget, UILabel, UISprite, UITexture, UIAtlas, UISpriteData and UIFont (NGUI not available here): plain widgets without drawing.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// NGUI computes this from its side anchors; here a prefab sets it for anchored widgets.
	public bool isAnchored;

	public abstract float alpha { get; set; }

	// Own alpha times the alpha of the nearest UIRect above (a panel or parent widget), as NGUI draws it.
	public float finalAlpha {
		get {
			Transform p = transform.parent;
			UIRect pr = p != null ? NGUITools.FindInParents<UIRect>(p) : null;
			return alpha * (pr != null ? pr.finalAlpha : 1f);
		}
	}
}

public class UIWidget : UIRect
{
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	public void SetDimensions (int w, int h) { width = w; height = h; }

	// Bottom-left, top-left, top-right, bottom-right, in world space (pivot at the centre).
	public Vector3[] worldCorners {
		get {
			float x = mWidth * 0.5f, y = mHeight * 0.5f;
			Transform t = transform;
			return new Vector3[] {
				t.TransformPoint(new Vector3(-x, -y, 0f)), t.TransformPoint(new Vector3(-x, y, 0f)),
				t.TransformPoint(new Vector3(x, y, 0f)), t.TransformPoint(new Vector3(x, -y, 0f))
			};
		}
	}

	// As NGUI: whole-unit position and unit scale (sign kept); a sprite also takes its atlas size if known.
	public virtual void MakePixelPerfect ()
	{
		Transform t = transform;
		Vector3 p = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
		Vector3 s = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
	}
}

public class UILabel : UIWidget
{
	public enum Crispness { Never, OnDesktop }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Crispness mCrispness = Crispness.OnDesktop;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Max(value, 0); } }
	public Crispness keepCrispWhenShrunk { get { return mCrispness; } set { mCrispness = value; } }
}

public class UIBasicSprite : UIWidget
{
	[SerializeField] float mFillAmount = 1f;
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	// The sprite's own atlas, else the game's one atlas.
	public UIAtlas atlas {
		get { return mAtlas != null ? mAtlas : Resources.Load<UIAtlas>("Atlas/GameAtlas"); }
		set { mAtlas = value; }
	}
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	public override void MakePixelPerfect ()
	{
		base.MakePixelPerfect();
		UIAtlas a = atlas;
		UISpriteData sd = a != null && !string.IsNullOrEmpty(mSpriteName) ? a.GetSprite(mSpriteName) : null;
		if (sd != null && sd.width > 0 && sd.height > 0) SetDimensions(sd.width, sd.height);
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UISpriteData
{
	public string name;
	public int width, height;  // 0: size unknown (the placeholder atlas holds names only)
}

public class UIAtlas : ScriptableObject
{
	public List<string> spriteNames = new List<string>();
	Dictionary<string, UISpriteData> mSprites;

	public UISpriteData GetSprite (string name)
	{
		if (mSprites == null) {
			mSprites = new Dictionary<string, UISpriteData>();
			foreach (string n in spriteNames) mSprites[n] = new UISpriteData { name = n };
		}
		UISpriteData sd;
		return name != null && mSprites.TryGetValue(name, out sd) ? sd : null;
	}
}

public class UIFont : MonoBehaviour
{
	public Font dynamicFont;
}
