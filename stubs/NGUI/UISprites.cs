// Stand-in for the UI library's image widgets: UIBasicSprite (their common base), UISprite (a named
// image of an atlas), UI2DSprite (a Sprite asset) and UITexture (a whole texture with a material and a
// uv rectangle). They hold what they show; nothing is drawn.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
}

public class UISprite : UIBasicSprite
{
	[SerializeField] private UIAtlas mAtlas;
	[SerializeField] private string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] private Sprite mSprite;

	public Sprite sprite2D
	{
		get { return mSprite; }
		set { mSprite = value; }
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] private Texture mTexture;
	[SerializeField] private Material mMat;
	[SerializeField] private Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); }
		set { mTexture = value; }
	}

	/// <summary>The widget's own material, made on first use.</summary>
	public Material material
	{
		get
		{
			if (mMat == null) mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
			return mMat;
		}
		set { mMat = value; }
	}

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}
}
