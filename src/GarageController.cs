/*
 * Shows the garage screen. Start gives each locomotive button a sprite based on its saved state,
 * then hides the selector, picture and text until a choice arrives. OnLocoSelect takes a button's
 * ID string, moves the selector onto that button, and shows either an unlock hint or the finished
 * reward. Back or Escape returns to the main menu.
 */
using UnityEngine;

public class GarageController : MonoBehaviour {

	public tk2dSprite[] locoButtons;
	public tk2dSprite imgLoco;
	public tk2dSprite imgSelect;
	public tk2dTextMesh txtNotification;

	// Use this for initialization
	void Start () {
	
		// Button i reads save slot i and takes sprite suffix i + 1; any other state leaves that
		// button's sprite unchanged.
		for (int i = 0; i < locoButtons.Length; i++) {
			if (SingletonMonoBehaviour<SaveGameController>.Instance.locomotives[i] == (int)LOCOSTATE.OBTAINED) {
                locoButtons[i].spriteId = locoButtons[i].GetSpriteIdByName("loco-silhouette-" + (i + 1));
            }
            else if (SingletonMonoBehaviour<SaveGameController>.Instance.locomotives[i] == (int)LOCOSTATE.CONSTRUCTED) {
                locoButtons[i].spriteId = locoButtons[i].GetSpriteIdByName("loco-unfinished");
            }
		}

		imgSelect.gameObject.active = false;
        imgLoco.gameObject.active = false;
        txtNotification.text = string.Empty;
		txtNotification.Commit();
	}

    void OnLocoSelect(string id) {

        int locoId;

        if(!int.TryParse(id, out locoId)) {
            Debug.LogError("Cannot parse locomotive ID");
            return;
        }

        // IDs are 1-based, so ID "3" reads save slot 2 and positions on button 2.
        int locoStatus = SingletonMonoBehaviour<SaveGameController>.Instance.locomotives[locoId-1];


        AudioController.Play("Button Press");
		imgSelect.gameObject.active = true;

        imgLoco.gameObject.active = true;
        imgSelect.transform.position = new Vector3(locoButtons[locoId-1].transform.position.x, locoButtons[locoId-1].transform.position.y, imgSelect.transform.position.z);

        if (locoStatus == (int)LOCOSTATE.OBTAINED || locoStatus == (int)LOCOSTATE.CONSTRUCTED) {

            imgLoco.spriteId = imgLoco.GetSpriteIdByName("reward-unfinished");

            // For ID 3, 3 % 2 is 1, giving 10 percent, and ceil(3 / 2.0) gives stage 2; ID 4 gives
            // 20 percent, also at stage 2.
            int targetPercentage = 0;

            if (locoId % 2 == 0) {
                targetPercentage = 20;
            }
            else {
                targetPercentage = 10;
            }

            int targetStage = Mathf.CeilToInt(locoId / 2.0f);

            string strCompletion = Localization.instance.Get("GarageUnlock");
            // The numbers replace the [xxx] and [yyy] placeholders, and literal backslash-n pairs
            // in the localized text become real line breaks.
            txtNotification.text = strCompletion.Replace("[xxx]", targetPercentage.ToString()).Replace("[yyy]", targetStage.ToString()).Replace("\\n", "\n");
        }
        else if (locoStatus == (int)LOCOSTATE.FIXED) {
            imgLoco.spriteId = imgLoco.GetSpriteIdByName("reward-complete-" + id);
            txtNotification.text = string.Empty;
        }
        else {
            imgSelect.gameObject.active = false;
            imgLoco.gameObject.active = false;
            txtNotification.text = string.Empty;

            Debug.LogError("Invalid locomotive status.");
        }
		txtNotification.Commit();
    }

    void OnBack() {
        AudioController.Play("Button Press");
        Application.LoadLevel("MainMenu");
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            OnBack();
        }
    }
}
