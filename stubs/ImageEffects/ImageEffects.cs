// Stand-in for the camera image effects the game's camera carries (Unity 4 Standard Assets Vignetting, AmbientObscurance and
// GlobalFog, the FrostEffect asset, a HeightDepthOfField effect with its Dofm_resolution, and HearingEffect): camera
// components that keep their settings; nothing is drawn.
using UnityEngine;

public enum Dofm_resolution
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
	public float axialAberration = 0.5f;
	public float blur;
	public float blurSpread = 0.75f;
	public float luminanceDependency = 0.25f;
	public float blurDistance = 2.5f;
}

[RequireComponent(typeof(Camera))]
public class AmbientObscurance : MonoBehaviour
{
	public float intensity = 0.5f;
	public float radius = 0.2f;
	public int blurIterations = 1;
	public float blurFilterDistance = 1.25f;
	public int downsample;
	public Texture2D rand;
}

[RequireComponent(typeof(Camera))]
public class GlobalFog : MonoBehaviour
{
	public enum FogMode
	{
		AbsoluteYAndDistance = 0,
		AbsoluteY = 1,
		Distance = 2,
		RelativeYAndDistance = 3
	}

	public FogMode fogMode = FogMode.AbsoluteYAndDistance;
	public float startDistance = 200f;
	public float globalDensity = 1f;
	public float heightScale = 100f;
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
	public Texture2D FrostNormals;
	public Shader Shader;
}

[RequireComponent(typeof(Camera))]
public class HeightDepthOfField : MonoBehaviour
{
	public Dofm_resolution resolution = Dofm_resolution.Low;
	public float focalPoint = 1f;
	public float smoothness = 0.5f;
	public float focalSize;
	public float maxBlurSpread = 1.75f;
}

[RequireComponent(typeof(Camera))]
public class HearingEffect : MonoBehaviour
{
	public float factor;
	public Color color = Color.white;
}
