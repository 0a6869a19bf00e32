// Stand-in for the UI library's UIRoot: the top of a UI hierarchy. It picks the UI's virtual screen
// height (activeHeight) by its scaling style and scales its transform by 2 / activeHeight, so a camera
// below it with an orthographic size of 1 shows exactly activeHeight virtual units from bottom to top.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		/// <summary>Virtual units are screen pixels, within minimumHeight..maximumHeight.</summary>
		Flexible,
		/// <summary>The virtual screen is manualHeight tall (or manualWidth wide, with fitWidth).</summary>
		Constrained,
		/// <summary>Constrained on phones and tablets, Flexible elsewhere.</summary>
		ConstrainedOnMobiles,
	}

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
	public bool fitWidth = false;
	public bool fitHeight = true;

	public Scaling activeScaling
	{
		get
		{
			if (scalingStyle != Scaling.ConstrainedOnMobiles) return scalingStyle;
			return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer
				? Scaling.Constrained : Scaling.Flexible;
		}
	}

	public int activeHeight
	{
		get
		{
			int screenHeight = Mathf.Max(Screen.height, 1);
			int screenWidth = Mathf.Max(Screen.width, 1);
			if (activeScaling == Scaling.Flexible) return Mathf.Clamp(screenHeight, minimumHeight, maximumHeight);

			float screenAspect = screenWidth / (float)screenHeight;
			float manualAspect = manualWidth / (float)Mathf.Max(manualHeight, 1);
			if (fitWidth && fitHeight)
			{
				// Fits both sides: the narrower screen is limited by the width.
				return screenAspect < manualAspect ? Mathf.RoundToInt(manualWidth / screenAspect) : manualHeight;
			}
			if (fitWidth) return Mathf.RoundToInt(manualWidth / screenAspect);
			return manualHeight;
		}
	}

	/// <summary>Virtual units per screen pixel for a screen of the given height.</summary>
	public float GetPixelSizeAdjustment(int height)
	{
		return activeHeight / (float)Mathf.Max(height, 1);
	}

	protected virtual void Start()
	{
		UpdateScale();
	}

	protected virtual void Update()
	{
		UpdateScale();
	}

	public void UpdateScale()
	{
		float size = 2f / Mathf.Max(activeHeight, 1);
		transform.localScale = new Vector3(size, size, size);
	}
}
