/*
 * Lets a first-time player type a name before the cutscenes. The PlayerName setter drops the
 * confirm button to half alpha when the text is empty and restores full alpha otherwise. OnGUI
 * writes through that setter every frame, and confirming stores the name in the save controller.
 */
using UnityEngine;

public class NamingController : MonoBehaviour {

	public GUIStyle textFieldStyle;
	public tk2dSprite btnEnterName;

	public Font largeFont;
	public Font mediumFont;
	public Font smallFont;

	private float left, top, width, height, paddingTop;

	private string stringToEdit;

	public string PlayerName {
		get {
			return stringToEdit;
		} set {
			stringToEdit = value;
			if(stringToEdit == string.Empty) {
				btnEnterName.color = new Color(btnEnterName.color.r, btnEnterName.color.g, btnEnterName.color.b, 0.5f);
			}
			else {
				if(btnEnterName.color.a < 1.0f) btnEnterName.color = new Color(btnEnterName.color.r, btnEnterName.color.g, btnEnterName.color.b, 1.0f);
			}
		}
	}
	
	void Start () {
		PlayerName = SingletonMonoBehaviour<SaveGameController>.Instance.playerName;

		width = 0.75f * Screen.width;
		height = 0.05f * Screen.height;
		top = 0.22f * Screen.height;

		// Set font size
		if (Screen.height >= 1280) {
			textFieldStyle.font = largeFont;
			textFieldStyle.padding.top = 30;

		} else if (Screen.height >= 640) {
			textFieldStyle.font = mediumFont;
			textFieldStyle.padding.top = 20;
		}
		else {
			textFieldStyle.font = smallFont;
			textFieldStyle.padding.top = 10;
		}

		left = (Screen.width/2)-(width/2);
		
	}
	
	void OnGUI () {
		// The field holds at most 10 characters, and line breaks are stripped so pressing return
		// never adds one.
		PlayerName = GUI.TextField (new Rect (left, top, width, height), stringToEdit, 10, textFieldStyle).Replace("\n", string.Empty);
	}
	
	void OnEnterName () {
		if(PlayerName != string.Empty) {
			AudioController.Play("Button Press");
			SingletonMonoBehaviour<SaveGameController>.Instance.playerName = stringToEdit;
			
			Application.LoadLevel("Cutscenes");
		}
	}
	
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.LoadLevel ("MainMenu");
		}	
	}
}
