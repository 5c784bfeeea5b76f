/*
 * Pulses a text mesh's alpha without end. FadeOut goes from 1 to 0 in one second and calls FadeIn
 * when done, while FadeIn goes from 0 to 1 in two seconds and calls FadeOut. Start begins the
 * cycle with a fade-out.
 */
using UnityEngine;

public class FadeLoop : MonoBehaviour 
{
	private tk2dTextMesh textSprite;
	private Color		 color1;
	private Color		 color2;
	
	private void Start()
	{
		textSprite = GetComponent<tk2dTextMesh>();
		color1 = textSprite.color;
		color2 = textSprite.color2;
		
		FadeOut();
	}
	
	public void FadeIn()
	{
		iTween.ValueTo( gameObject, iTween.Hash(	"from", 0.0f, 
													"to", 1.0f,
													"time", 2.0f,
													"onupdate", "UpdateAlpha",
													"oncomplete", "FadeOut"));
	}
	
	public void FadeOut()
	{
		iTween.ValueTo( gameObject, iTween.Hash(	"from", 1.0f, 
													"to", 0.0f,
													"time", 1.0f,
													"onupdate", "UpdateAlpha",
													"oncomplete", "FadeIn"));
	}
	
	/// <summary>
	/// Both text colours get the same alpha while keeping the RGB values captured in Start.
	/// </summary>
	private void UpdateAlpha( float newAlpha )
	{
		textSprite.color = new Color( color1.r, color1.g, color1.b, newAlpha );
		textSprite.color2 = new Color( color2.r, color2.g, color2.b, newAlpha );
	
		textSprite.Commit();
	}
}
