using UnityEngine;

/// <summary>
/// Serializable so Unity saves these records as part of the owning asset.
/// </summary>
[System.Serializable]
public class tk2dFontChar
{
	public Vector3 p0, p1; // trimmed position, minx, miny, maxx, maxy
	public Vector3 uv0, uv1; // uv
	public bool flipped;
	public Vector2[] gradientUv;
	public float advance;
	public int channel;
}

[System.Serializable]
public class tk2dFontKerning
{
	public int c0, c1;
	public float amount;
}
