/*
 * At start, any tk2dSprite and tk2dTextMesh on the object are made fully transparent. After delay
 * seconds they are faded to opaque over time seconds. OnFadeOut, broadcast by the cutscene
 * controller, fades them back to 0 over one second. Both tweens feed their alpha into UpdateFade.
 */
using UnityEngine;

public class FadeIn : MonoBehaviour 
{
	public float	time;
	public float	delay;
	
	private tk2dSprite spriteComp;
	private tk2dTextMesh textComp;
	
	/// <summary>
	/// The original colours are kept so that the fades change only the alpha.
	/// </summary>
	private Color spriteColor;
	private Color textColor;
	
	private void Start()
	{
		if ( gameObject.GetComponent<tk2dSprite>() != null )
		{
			spriteComp = gameObject.GetComponent<tk2dSprite>();
			spriteColor = spriteComp.color;
			spriteComp.color = new Color( spriteColor.r, spriteColor.g, spriteColor.b, 0.0f );
		}
		
		if ( gameObject.GetComponent<tk2dTextMesh>() != null )
		{
			textComp = gameObject.GetComponent<tk2dTextMesh>();
			textColor = textComp.color;
			textComp.color = new Color( textColor.r, textColor.g, textColor.b, 0.0f );
			// The text mesh shows the new colour only after Commit.
			textComp.Commit();
		}
			
		
		iTween.ValueTo( gameObject, iTween.Hash(	"from", 0.0f, 
													"to", 1.0f,
													"time", time,
													"delay", delay,
													"easetype", iTween.EaseType.linear,
													"onupdate", "UpdateFade" ));
	}
	
	private void UpdateFade( float alpha )
	{
		// Either component may be missing, so only the ones found in Start are updated.
		if ( spriteComp )
			spriteComp.color 	= new Color( spriteColor.r, spriteColor.g, spriteColor.b, 	alpha );
		
		if ( textComp )
		{
			textComp.color 		= new Color( textColor.r, textColor.g, textColor.b, alpha );
			textComp.Commit();
		}
	}
	
	
	public void OnFadeOut()
	{
		iTween.ValueTo( gameObject, iTween.Hash(	"from", 1.0f, 
													"to", 0.0f,
													"time", 1.0f,
													"easetype", iTween.EaseType.linear,
													"onupdate", "UpdateFade" ));
	}
}
