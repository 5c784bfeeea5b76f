/*
 * Spins the object about its local z axis at speed degrees per second, advanced on every physics
 * step, where Time.deltaTime gives the fixed timestep.
 */
using UnityEngine;

public class RotateGear : MonoBehaviour 
{
	public float speed;

	private Transform myTransform;

	private void Start()
	{
		myTransform = transform;
	}

	private void FixedUpdate()
	{
		myTransform.localEulerAngles = new Vector3( 0, 0, myTransform.localEulerAngles.z + speed * Time.deltaTime );
	}
}
