/*
 * Puts the game into duel mode at level 1, stage 1, and lets the player step the level, shown as a
 * board of (level+4) x (level+4), before starting the Game scene.
 */
using UnityEngine;

public class DuelSelector : MonoBehaviour 
{
	public tk2dTextMesh txtDifficulty;

	private void Start()
	{
        SingletonMonoBehaviour<GameController>.Instance.level = 1;
        SingletonMonoBehaviour<GameController>.Instance.stage = 1;
        SingletonMonoBehaviour<GameController>.Instance.gameMode = (int)GAMEMODE.DUEL;

		txtDifficulty.text = "5 x 5";
		txtDifficulty.Commit();

        // Play menu music.
        if ( !AudioController.IsPlaying( "Menu" ) )
            AudioController.PlayMusic( "Menu" );
	}

	private void OnDifficultyNext()
	{
        // The level stops at MAXDUELLEVELS with no sound, and level 2, for example, displays "6 x
        // 6".
        if ( SingletonMonoBehaviour<GameController>.Instance.level < GameController.MAXDUELLEVELS )
		{
			AudioController.Play( "Button Press" );

            SingletonMonoBehaviour<GameController>.Instance.level++;
			txtDifficulty.text = (SingletonMonoBehaviour<GameController>.Instance.level+4).ToString() + " x " + (SingletonMonoBehaviour<GameController>.Instance.level+4).ToString();
			txtDifficulty.Commit();
		}
	}

	private void OnDifficultyBack()
	{
        // The level stops at 1, which displays "5 x 5" to match the text set in Start.
        if ( SingletonMonoBehaviour<GameController>.Instance.level > 1 )
		{
			AudioController.Play( "Button Press" );

            SingletonMonoBehaviour<GameController>.Instance.level--;
			txtDifficulty.text = (SingletonMonoBehaviour<GameController>.Instance.level+4).ToString() + " x " + (SingletonMonoBehaviour<GameController>.Instance.level+4).ToString();
			txtDifficulty.Commit();
		}
	}

	private void OnBack()
	{
		AudioController.Play( "Button Press" );

		// Back to menu //
        Application.LoadLevel( "MainMenu" );
	}

	private void OnDuelGo()
	{
		AudioController.Play( "Button Press" );

        // fromMainMenu is set before Game loads, matching the other selectors.
        SingletonMonoBehaviour<GameController>.Instance.fromMainMenu = true;
        Application.LoadLevel( "Game" );
	}

    /// <summary>
    /// Escape acts as the back button.
    /// </summary>
    private void Update()
    {
        if ( Input.GetKeyDown( KeyCode.Escape ) )
            OnBack();
    }
}
