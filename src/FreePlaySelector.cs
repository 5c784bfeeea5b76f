/*
 * Lets the player choose a free-play level and stage, held on GameController, and then starts the
 * Game scene. The level can only go up into levels unlocked in the save data. The stage wraps
 * around between 1 and MAXFREEPLAYSTAGES in both directions. lblNotification shows a message when
 * the next level is locked, and every other button clears it.
 */
using UnityEngine;

public class FreePlaySelector : MonoBehaviour 
{
	public tk2dTextMesh txtLevel;
	public tk2dTextMesh txtStage;
	public tk2dTextMesh lblNotification;

	public GameObject	btnGo;
	
	private void Start()
	{
        // If the scene was opened in another mode, it is forced into free-play mode at level 1,
        // stage 1.
        if ( SingletonMonoBehaviour<GameController>.Instance.gameMode != (int)GAMEMODE.FREEPLAY )
        {
            Debug.LogError( "Wrong game mode! Expected: " + (int)GAMEMODE.FREEPLAY );
            SingletonMonoBehaviour<GameController>.Instance.gameMode = (int)GAMEMODE.FREEPLAY;
            SingletonMonoBehaviour<GameController>.Instance.level = 1;
            SingletonMonoBehaviour<GameController>.Instance.stage = 1;
        }

        // A stage carried in from elsewhere below 1 becomes 1, and above 99 is cut to 99, before display.
        if ( SingletonMonoBehaviour<GameController>.Instance.stage < 1 )
            SingletonMonoBehaviour<GameController>.Instance.stage = 1;
        else if ( SingletonMonoBehaviour<GameController>.Instance.stage > GameController.MAXFREEPLAYSTAGES )
            SingletonMonoBehaviour<GameController>.Instance.stage = GameController.MAXFREEPLAYSTAGES;

        txtLevel.text = SingletonMonoBehaviour<GameController>.Instance.level.ToString();
        txtLevel.Commit();
        txtStage.text = SingletonMonoBehaviour<GameController>.Instance.stage.ToString();
        txtStage.Commit();

		lblNotification.text = string.Empty;
		lblNotification.Commit();
		
		// Play menu music.
		if( !AudioController.IsPlaying( "Menu" ))
			AudioController.PlayMusic( "Menu" );
	}
	
	/// <summary>
	/// The level stops at 1 with no change, and unlike the other buttons this one plays no sound.
	/// </summary>
	private void OnLevelBack()
	{
        if ( SingletonMonoBehaviour<GameController>.Instance.level - 1 >= 1 )
		{
            SingletonMonoBehaviour<GameController>.Instance.level--;
            txtLevel.text = SingletonMonoBehaviour<GameController>.Instance.level.ToString();
			txtLevel.Commit();
		}
		lblNotification.text = string.Empty;
		lblNotification.Commit();
	}
	
	/// <summary>
	/// unlockedLevels is 0-based, so indexing it with the current level checks the next one; at
	/// level 2, index 2 holds level 3. A locked level leaves the level unchanged and shows a
	/// message. At MAXFREEPLAYLEVELS nothing changes, apart from the sound and the cleared message.
	/// </summary>
	private void OnLevelNext()
	{
		string notification = string.Empty;
		
        if ( SingletonMonoBehaviour<GameController>.Instance.level + 1 <= GameController.MAXFREEPLAYLEVELS )
		{
            if ( !SingletonMonoBehaviour<SaveGameController>.Instance.unlockedLevels[SingletonMonoBehaviour<GameController>.Instance.level] )
			{
                string text = Localization.instance.Get( "QuickPlease" );
                // The message names the current level, so at level 4 with level 5 locked, "[xxx]"
                // becomes "4".
                notification = text.Replace( "[xxx]", SingletonMonoBehaviour<GameController>.Instance.level.ToString() ).Replace("\\n", "\n");
			}
			else
			{
                SingletonMonoBehaviour<GameController>.Instance.level++;
				txtLevel.text = SingletonMonoBehaviour<GameController>.Instance.level.ToString();
			}
			txtLevel.Commit();
		}
		AudioController.Play( "Button Press" );
        
		lblNotification.text = notification;
		lblNotification.Commit();
	}
	
	/// <summary>
	/// Going back from stage 1 wraps to MAXFREEPLAYSTAGES.
	/// </summary>
	private void OnStageBack()
	{
        if ( SingletonMonoBehaviour<GameController>.Instance.stage - 1 >= 1 )
		{
            SingletonMonoBehaviour<GameController>.Instance.stage--;
            txtStage.text = SingletonMonoBehaviour<GameController>.Instance.stage.ToString();
        }
        else
        {
            SingletonMonoBehaviour<GameController>.Instance.stage = GameController.MAXFREEPLAYSTAGES;
            txtStage.text = SingletonMonoBehaviour<GameController>.Instance.stage.ToString();
        }
        
		AudioController.Play( "Button Press" );
        
		txtStage.Commit();
		lblNotification.text = string.Empty;
		lblNotification.Commit();
	}
	
	/// <summary>
	/// Going forward from MAXFREEPLAYSTAGES wraps to stage 1.
	/// </summary>
	private void OnStageNext()
	{
        if ( SingletonMonoBehaviour<GameController>.Instance.stage + 1 <= GameController.MAXFREEPLAYSTAGES )
		{
            SingletonMonoBehaviour<GameController>.Instance.stage++;
            txtStage.text = SingletonMonoBehaviour<GameController>.Instance.stage.ToString();
        }
        else
        {
            SingletonMonoBehaviour<GameController>.Instance.stage = 1;
            txtStage.text = SingletonMonoBehaviour<GameController>.Instance.stage.ToString();
        }
        
		AudioController.Play( "Button Press" );

        txtStage.Commit();
		lblNotification.text = string.Empty;
		lblNotification.Commit();
	}
	
	private void OnGo()
	{
		AudioController.Play( "Button Press" );

        // fromMainMenu is set before Game loads, matching the other selectors.
        SingletonMonoBehaviour<GameController>.Instance.fromMainMenu = true;
        Application.LoadLevel( "Game" );
	}
	
	private void OnBack()
	{
        AudioController.Play( "Button Press" );
        
		// Back to menu //
        Application.LoadLevel( "MainMenu" );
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
