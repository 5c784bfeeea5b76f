using UnityEngine;

/// <summary>
/// Keeps one instance of T across scenes: the first one found stays, a later copy is destroyed.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {
	
	private static T instance = null;
	
	public static T Instance{
		get{
			return instance;
		}
	}
	
	protected virtual void Awake () {
		if(instance != null && instance != this){
			Destroy(this.gameObject);
			return;
		}
		
		instance = this as T;
		DontDestroyOnLoad(this.gameObject);
	}
	
}
