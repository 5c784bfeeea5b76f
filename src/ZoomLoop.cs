/*
 * Repeats a punch scale on x and y with a random strength from 0 to scaleSize over animationTime.
 * It then waits in real time, either a random part of animationTime or the whole of it, before the
 * next punch. Using ignoretimescale and realtimeSinceStartup keeps the loop going even when the
 * time scale is 0.
 */
using UnityEngine;
using System.Collections;

public class ZoomLoop : MonoBehaviour 
{
	public float 	scaleSize = 0.5f;
	public float	animationTime = 3.0f;
	public bool		randomWait = true;

	// Use this for initialization
	void Start () {
		Shake();
	}

	void Shake(){
		float iShake = Random.Range(0,scaleSize);
        iTween.PunchScale(gameObject, iTween.Hash("x", iShake, "y", iShake, "oncomplete", "Wait", "ignoretimescale", true, "time", animationTime));
    }

	IEnumerator Wait(){
		float pauseEndTime;
		if(randomWait)
			pauseEndTime = Time.realtimeSinceStartup + Random.Range(0,animationTime);
		else
			pauseEndTime = Time.realtimeSinceStartup + animationTime;
		
		while (Time.realtimeSinceStartup < pauseEndTime){
			yield return 0;
		}
		Shake();
	}
}
