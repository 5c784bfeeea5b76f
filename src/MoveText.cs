/*
 * Slides the text mesh by relativeX over time seconds with an exponential ease-out, and can fade
 * its alpha in over the same time. OnFadeOut fades it to transparent in one second.
 * RequireComponent makes sure the tk2dTextMesh fetched in Start is there.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class MoveText : MonoBehaviour
{
	public float	time;
	public float	relativeX;
	public bool		withFadeIn;
	
	private tk2dTextMesh text;
	
	private Color 	 textColor;
	
	void Start () 
	{
		text = GetComponent<tk2dTextMesh>();
		// The starting colour is kept so that the fades change only the alpha.
		textColor = text.color;

		iTween.MoveBy(gameObject, iTween.Hash( "x", relativeX, 
											   "time", time, 
											   "easetype", iTween.EaseType.easeOutExpo));
		
		// Without withFadeIn the text keeps its own alpha until OnFadeOut is called.
		if(withFadeIn)
		{
			iTween.ValueTo( gameObject, iTween.Hash(	"from", 0.0f, 
														"to", 1.0f,
														"time", time,
														"easetype", iTween.EaseType.linear,
														"onupdate", "UpdateFade" ));
		}
	}
	
	private void UpdateFade( float alpha )
	{	
		text.color 		= new Color( textColor.r, textColor.g, textColor.b, alpha );
		text.Commit();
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
