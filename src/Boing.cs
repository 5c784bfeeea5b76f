/*
 * Tweens the object along its local x axis from its starting position to distance units away in
 * half a second, then ping-pongs back and forth without end.
 */
using UnityEngine;

public class Boing : MonoBehaviour 
{
	private Vector3 	origin;
	public	float		distance = 10.0f;
	
	private void Start()
	{
		origin = transform.localPosition;
		
		iTween.MoveTo(gameObject, iTween.Hash(	
			"x", origin.x + distance, 
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutCubic,
			"islocal", true,
			"looptype", iTween.LoopType.pingPong ));
	}
}
