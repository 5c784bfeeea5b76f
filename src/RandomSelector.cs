/*
 * Lets the player pick grid width, height and pipe pairs for a random puzzle, storing each choice
 * directly on the shared game controller. Every stepper clamps its value, redraws its label and
 * reruns PuzzleValidation. That check hides the generate button and shows a notice when the pair
 * count is too large for the grid. Generating picks a random level and loads the game scene.
 */
using UnityEngine;

public class RandomSelector : MonoBehaviour {

    public GameObject txtNotice;
	public tk2dTextMesh txtHorizontal;
	public tk2dTextMesh txtVertical;
	public tk2dTextMesh txtPairs;
	public GameObject btnGenerate;

	// Use this for initialization
	void Start () {
		// Arriving in any other mode logs an error and falls back to the same 5, 5, 5 values the
		// main menu sets.
		if (SingletonMonoBehaviour<GameController>.Instance.gameMode != (int)GAMEMODE.RANDOM) {
			Debug.LogError ("Wrong game mode! Expected: " + (int)GAMEMODE.RANDOM);
			SingletonMonoBehaviour<GameController>.Instance.gameMode = (int)GAMEMODE.RANDOM;
			SingletonMonoBehaviour<GameController>.Instance.horizontalSize = 5;
			SingletonMonoBehaviour<GameController>.Instance.verticalSize = 5;
			SingletonMonoBehaviour<GameController>.Instance.pipePairs = 5;
		}

        // The notice starts hidden so that only an invalid setup reveals it.
        txtNotice.active = false;
        PuzzleValidation();

		txtHorizontal.text = SingletonMonoBehaviour<GameController>.Instance.horizontalSize.ToString ();
		txtHorizontal.Commit ();

		txtVertical.text = SingletonMonoBehaviour<GameController>.Instance.verticalSize.ToString ();
		txtVertical.Commit ();

		txtPairs.text = SingletonMonoBehaviour<GameController>.Instance.pipePairs.ToString ();
		txtPairs.Commit ();

        if (!AudioController.IsPlaying("Menu")) AudioController.PlayMusic("Menu");
	}

    void PuzzleValidation() {
        bool isValid = true;
        // Pairs may be at most half the summed sides, using integer division. A 5 by 5 or 5 by 6
        // grid allows 5 pairs, since 11 / 2 is 5, and 6 pairs fail until the sides sum to 12.
        if(SingletonMonoBehaviour<GameController>.Instance.pipePairs > (SingletonMonoBehaviour<GameController>.Instance.horizontalSize+SingletonMonoBehaviour<GameController>.Instance.verticalSize)/2) {
            isValid = false;
        }

        if(isValid){
            txtNotice.active = false;
            btnGenerate.SetActiveRecursively(true);
        }
        else {
            txtNotice.active = true;
            btnGenerate.SetActiveRecursively(false);
        }
    }
	
	void OnHorizontalBack () {
		// Width stays within 5 to 10; at a limit the value and label are unchanged, but the click
		// sound and validation still run.
		if (SingletonMonoBehaviour<GameController>.Instance.horizontalSize - 1 >= 5) {
			SingletonMonoBehaviour<GameController>.Instance.horizontalSize--;
			txtHorizontal.text = SingletonMonoBehaviour<GameController>.Instance.horizontalSize.ToString ();
		}
		AudioController.Play ("Button Press");
		txtHorizontal.Commit ();

        PuzzleValidation();
	}

	void OnHorizontalNext () {
		if (SingletonMonoBehaviour<GameController>.Instance.horizontalSize + 1 <= 10) {
			SingletonMonoBehaviour<GameController>.Instance.horizontalSize++;
			txtHorizontal.text = SingletonMonoBehaviour<GameController>.Instance.horizontalSize.ToString ();
		}
		AudioController.Play ("Button Press");
		txtHorizontal.Commit ();

		PuzzleValidation();
	}
	
	void OnVerticalBack () {
		// Height uses the same 5 to 10 range as width.
		if (SingletonMonoBehaviour<GameController>.Instance.verticalSize - 1 >= 5) {
			SingletonMonoBehaviour<GameController>.Instance.verticalSize--;
			txtVertical.text = SingletonMonoBehaviour<GameController>.Instance.verticalSize.ToString ();
		}
		AudioController.Play ("Button Press");
		txtVertical.Commit ();

		PuzzleValidation();
	}

	void OnVerticalNext () {
		if (SingletonMonoBehaviour<GameController>.Instance.verticalSize + 1 <= 10) {
			SingletonMonoBehaviour<GameController>.Instance.verticalSize++;
			txtVertical.text = SingletonMonoBehaviour<GameController>.Instance.verticalSize.ToString ();
		}
		AudioController.Play ("Button Press");
		txtVertical.Commit ();

		PuzzleValidation();
	}

	void OnPairBack () {
		// The pair count stays within 3 to 10.
		if (SingletonMonoBehaviour<GameController>.Instance.pipePairs - 1 >= 3) {
			SingletonMonoBehaviour<GameController>.Instance.pipePairs--;
			txtPairs.text = SingletonMonoBehaviour<GameController>.Instance.pipePairs.ToString ();
		}
		AudioController.Play ("Button Press");
		txtPairs.Commit ();

		PuzzleValidation();
	}

	void OnPairNext () {
		if (SingletonMonoBehaviour<GameController>.Instance.pipePairs + 1 <= 10) {
			SingletonMonoBehaviour<GameController>.Instance.pipePairs++;
			txtPairs.text = SingletonMonoBehaviour<GameController>.Instance.pipePairs.ToString ();
		}
		AudioController.Play ("Button Press");
		txtPairs.Commit ();

		PuzzleValidation();
	}

	void OnGeneratePuzzle () {
		SingletonMonoBehaviour<GameController>.Instance.fromMainMenu = true;

        if(SingletonMonoBehaviour<SaveGameController>.Instance.extraContentUnlocked) {
            // The integer Random.Range excludes its upper bound, so levels run 1 to 8 with extra
            // content and 1 to 6 without.
            SingletonMonoBehaviour<GameController>.Instance.level = Random.Range(1, 9);
        }
        else {
            SingletonMonoBehaviour<GameController>.Instance.level = Random.Range(1, 7);
        }
		SingletonMonoBehaviour<GameController>.Instance.stage = 1;

		AudioController.Play("Button Press");
		Application.LoadLevel ("Game");
	}
	
	void OnBack () {
		AudioController.Play ("Button Press");
		Application.LoadLevel ("MainMenu");
	}

	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			OnBack ();
		}
	}
}
