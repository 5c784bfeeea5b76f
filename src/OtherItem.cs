/*
 * Forwards a click by sending the configured message name to the target object.
 */
using UnityEngine;

public class OtherItem : MonoBehaviour {

	public string methodName;
	public GameObject targetMessage;

	void OnClick () {
		targetMessage.SendMessage (methodName);
	}
}
