/*
 * Keeps the first awakened instance alive across scene loads and destroys the game object of any
 * later copy.
 */
using UnityEngine;

public class InAppManagerSingleton : MonoBehaviour {
	
	private static InAppManagerSingleton instance = null;
	
	public static InAppManagerSingleton Instance{
		get{
			return instance;
		}
	}
	
	// Use this for initialization
	void Awake () {
		if(instance != null && instance != this){
			Destroy(this.gameObject);
			return;
		}
		
		instance = this;
		DontDestroyOnLoad(this.gameObject);
	}
	
}
