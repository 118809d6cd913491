// Stand-in for the camera image effects the game's camera carries (Unity 4 Standard Assets Vignetting, AmbientObscurance and
// GlobalFog, the FrostEffect asset, a HeightDepthOfField effect with its DofResolution, and HearingEffect): camera
// components that keep their settings; nothing is drawn.
using UnityEngine;

public enum DofResolution
{
	Low = 0,
	Medium = 1,
	High = 2
}

[RequireComponent(typeof(Camera))]
public class Vignetting : MonoBehaviour
{
	public enum AberrationMode
	{
		Simple = 0,
		Advanced = 1
	}

	public AberrationMode mode = AberrationMode.Simple;
	public float intensity = 0.375f;
	public float chromaticAberration = 0.2f;
	public float blur;
	public float blurSpread = 0.75f;
}

[RequireComponent(typeof(Camera))]
public class AmbientObscurance : MonoBehaviour
{
	public float intensity = 0.5f;
	public float radius = 0.2f;
	public int blurIterations = 1;
	public float blurFilterDistance = 1.25f;
	public int downsample;
}

[RequireComponent(typeof(Camera))]
public class GlobalFog : MonoBehaviour
{
	public enum FogMode
	{
		AbsoluteYAndDistance = 0,
		Distance = 2
	}

	public FogMode fogMode = FogMode.AbsoluteYAndDistance;
	public float height;
	public Color globalFogColor = Color.grey;
}

[RequireComponent(typeof(Camera))]
public class FrostEffect : MonoBehaviour
{
	public float FrostAmount = 0.5f;
	public float EdgeSharpness = 1f;
	public float minFrost;
	public float maxFrost = 1f;
	public float seethroughness = 0.2f;
	public float distortion = 0.1f;
	public Texture2D Frost;
	public Shader Shader;
}

[RequireComponent(typeof(Camera))]
public class HeightDepthOfField : MonoBehaviour
{
	public DofResolution resolution = DofResolution.Low;
}

[RequireComponent(typeof(Camera))]
public class HearingEffect : MonoBehaviour
{
	public float factor;
	public Color color = Color.white;
}
