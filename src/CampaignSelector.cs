/*
 * Runs the campaign screen, where the player picks a chapter and then a stage. currentMenu acts as
 * a small state machine. In the main state a sliding carousel of chapter buttons is shown. In the
 * chapter state a stage panel slides in. In the notification state a modal message blocks the
 * other buttons. The chosen level and stage are kept on the shared GameController singleton. Lock
 * flags, stars and train-part counts come from SaveGameController. Every button handler checks
 * currentMenu first, and Update maps Escape onto the back handler for the current state. Choosing
 * a stage, the story or a locked chapter's OK loads another scene.
 */
using UnityEngine;

public class CampaignSelector : MonoBehaviour 
{
	/// <summary>
	/// These are the values of currentMenu, and each handler compares against them so that only
	/// buttons of the visible menu respond.
	/// </summary>
	private const int			MenuNotification = 0;
	private const int			MenuMain = 1;
	private const int			MenuChapter = 2;

	/// <summary>
	/// These are the values of notificationType, which decide what OnOKNotification does.
	/// </summary>
	private const int			NotificationNone = 0;
	private const int			NotificationLevelUnlock = 1;
	private const int			NotificationStoryUnlock = 2;

	/// <summary>
	/// RefreshStageIcons reads up to MAXSTORYSTAGES entries here, one button per stage slot on a
	/// page, so the array needs at least that many.
	/// </summary>
	public tk2dSprite[]			btnStages;
	/// <summary>
	/// RefreshChapterIcons indexes this array in step with unlockedLevels, so it must not be longer
	/// than that save array.
	/// </summary>
	public tk2dSprite[]			btnLevels;

	/// <summary>
	/// This array is indexed by level - 1, so it needs one flag for every level up to
	/// MAXEXTENDEDSTORYLEVELS.
	/// </summary>
	public GameObject[] 		imgFlags;

	public GameObject			btnStory;
	public GameObject			btnLeftStages;
	public GameObject			btnRightStages;

	public GameObject			objLevelSelect;
	public GameObject			objLevelButtons;

    public GameObject           objNotification;
    public tk2dTextMesh         lblTrainParts;
    public tk2dTextMesh         txtNotification;
    public GameObject           btnOKNotification;
    public GameObject           btnCancelNotification;

	/// <summary>
	/// A value of 0 shows the story stages and 1 shows the extended stages; it also shifts the
	/// stage numbers by a full page.
	/// </summary>
	private int					currentPage;

    private int                 currentMenu;
    /// <summary>
    /// This is the menu that a notification's OK or Cancel returns to, and it is set only on
    /// entering the main or chapter state.
    /// </summary>
    private int                 lastMenu;

    private int                 notificationType; // 0 - none, 1 - levelUnlock, 2 - storyUnlock

	// Use this for initialization
    private void Start() 
	{
        // If the scene was opened in another mode, it is forced into campaign mode at level 1,
        // stage 1, so that the indexing below stays in range.
        if ( SingletonMonoBehaviour<GameController>.Instance.gameMode != (int)GAMEMODE.CAMPAIGN )
        {
            Debug.LogError( "Wrong game mode! Expected: " + (int)GAMEMODE.CAMPAIGN );
            SingletonMonoBehaviour<GameController>.Instance.gameMode = (int)GAMEMODE.CAMPAIGN;
            SingletonMonoBehaviour<GameController>.Instance.level = 1;
            SingletonMonoBehaviour<GameController>.Instance.stage = 1;
        }

		currentMenu = MenuMain;
		lastMenu = currentMenu;
		currentPage = 0;

		// Hide the notification element in this screen.
		objNotification.SetActiveRecursively(false);
        notificationType = NotificationNone;

		// Refresh unlocked levels.
		RefreshChapterIcons();

		// Restore to last level.
		// Game Level + offset of level buttons;
		objLevelButtons.transform.localPosition = new Vector3( -(SingletonMonoBehaviour<GameController>.Instance.level-1) * 768.0f, objLevelButtons.transform.localPosition.y, objLevelButtons.transform.localPosition.z );

		// Set correct nation flag.
		DeactivateObjects( imgFlags );
		// This runs together with the carousel offset set above, where each level is a 768-unit
		// page, so level 3 puts the buttons at x = -1536. Only the current level's flag is left
		// on, for example imgFlags[2] for level 3.
		imgFlags[SingletonMonoBehaviour<GameController>.Instance.level - 1].SetActiveRecursively(true);

        // Play menu music.
        if ( !AudioController.IsPlaying( "Menu" ) )
            AudioController.PlayMusic( "Menu" );
	}

    /// <summary>
    /// Turns every object in the array off, and callers then switch on the one they need.
    /// </summary>
    private void DeactivateObjects( GameObject[] theObjects )
	{
		foreach ( GameObject theObject in theObjects )
			theObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// An unlocked button shows "stage-select-N" with N = index + 1, so index 2 shows
	/// "stage-select-3". A locked button shows "stage-select-lock" below MAXSTORYLEVELS and
	/// "stage-select-lock2" from there on.
	/// </summary>
	private void RefreshChapterIcons()
	{
		for ( int a = 0; a < btnLevels.Length; a++ )
		{
			if ( !SingletonMonoBehaviour<SaveGameController>.Instance.unlockedLevels[a] )
			{
				// Set lock color icons to levels.
				if ( a < GameController.MAXSTORYLEVELS ) // Campaign levels.
				{
					btnLevels[a].spriteId = btnLevels[a].GetSpriteIdByName( "stage-select-lock" );
				}
				else // Extended levels.
				{
					btnLevels[a].spriteId = btnLevels[a].GetSpriteIdByName( "stage-select-lock2" );
				}
			}
			else
			{
				// Set unlocked icons to levels.
				btnLevels[a].spriteId = btnLevels[a].GetSpriteIdByName( "stage-select-" + (a+1) );
			}

		}
	}

	/// <summary>
	/// Fills each stage slot for the current level and page. The stars come from the story or
	/// extended star array at (level-1)*MAXSTORYSTAGES + slot. The shown number and button
	/// parameter are page*MAXSTORYSTAGES + slot + 1. For example, if MAXSTORYSTAGES were 10, page 1
	/// slot 2 would read "13".
	/// </summary>
	private void RefreshStageIcons()
	{
		// Refresh stage icons.

		for ( int stage_count = 0; stage_count < GameController.MAXSTORYSTAGES; stage_count++ )
		{
			// The offset is the same for every slot on a page; it makes the stages on page 1
			// continue the numbering of page 0.
			int offset = currentPage * GameController.MAXSTORYSTAGES;

			btnStages[stage_count].transform.FindChild("TextMesh").gameObject.active = true;

			// Unlock medals.

            int stageStars;

            if ( currentPage == 0 )
            {
                // The star index does not use currentPage, because each page reads its own array
                // with the same level-and-slot layout.
                stageStars = SingletonMonoBehaviour<SaveGameController>.Instance.storyStarsCollected[(SingletonMonoBehaviour<GameController>.Instance.level - 1) * GameController.MAXSTORYSTAGES + stage_count];

            }
            else
            {
                stageStars = SingletonMonoBehaviour<SaveGameController>.Instance.extendedStoryStarsCollected[(SingletonMonoBehaviour<GameController>.Instance.level - 1) * GameController.MAXSTORYSTAGES + stage_count];
            }

            // A count of 1 to 3 shows that many stars, and any other value, including 0, hides all
            // three.
            switch ( stageStars )
            {
                case 1:
                    btnStages[stage_count].transform.FindChild( "star1" ).gameObject.active = true;
                    btnStages[stage_count].transform.FindChild( "star2" ).gameObject.active = false;
                    btnStages[stage_count].transform.FindChild( "star3" ).gameObject.active = false;
                    break;
                case 2:
                    btnStages[stage_count].transform.FindChild( "star1" ).gameObject.active = true;
                    btnStages[stage_count].transform.FindChild( "star2" ).gameObject.active = true;
                    btnStages[stage_count].transform.FindChild( "star3" ).gameObject.active = false;
                    break;
                case 3:
                    btnStages[stage_count].transform.FindChild( "star1" ).gameObject.active = true;
                    btnStages[stage_count].transform.FindChild( "star2" ).gameObject.active = true;
                    btnStages[stage_count].transform.FindChild( "star3" ).gameObject.active = true;
                    break;
                default:
                    btnStages[stage_count].transform.FindChild( "star1" ).gameObject.active = false;
                    btnStages[stage_count].transform.FindChild( "star2" ).gameObject.active = false;
                    btnStages[stage_count].transform.FindChild( "star3" ).gameObject.active = false;
                    break;
            }

			// OnStageSelect parses this string into GameController.stage, so a stage on page 1
			// starts with a number beyond MAXSTORYSTAGES.
			btnStages[stage_count].GetComponent<tk2dButton>().parameter = (offset + stage_count + 1).ToString();
			tk2dTextMesh Text = btnStages[stage_count].transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>();
			Text.text = (offset + stage_count + 1).ToString();
			Text.Commit();
		}
	}

	// Events
	private void OnLevelSelect( string level )
	{
        // The level string is the 1-based level number. A locked story level gives an OK-only
        // notice. A locked extended level, up to MAXEXTENDEDSTORYLEVELS, gives the in-app notice
        // with OK leading to the shop. Any other level opens its chapter panel. Levels above
        // MAXEXTENDEDSTORYLEVELS skip both lock checks.
        if ( currentMenu == MenuMain )
        {
            // int.Parse throws if the button parameter is not a number.
            int levelNumber = int.Parse( level );

            AudioController.Play( "Button Press" );


            if ( levelNumber <= GameController.MAXSTORYLEVELS && !SingletonMonoBehaviour<SaveGameController>.Instance.unlockedLevels[levelNumber - 1] )
            {
                // MenuNotification blocks the other handlers until OK or Cancel.
                // lastMenu is left as it was so Cancel can return to it.
                currentMenu = MenuNotification;
                notificationType = NotificationLevelUnlock;

                objNotification.SetActiveRecursively( true );

                // Cancel is hidden so that OK is the only way out, and for this type OK restores
                // lastMenu and refreshes the chapter icons.
                btnCancelNotification.SetActiveRecursively( false );

                // The localized strings hold line breaks as a literal backslash-n, which is turned
                // into a real newline here.
                txtNotification.text = Localization.instance.Get( "StoryUnlock" ).Replace( "\\n", "\n" );
                txtNotification.Commit();
            }
            else if ( levelNumber > GameController.MAXSTORYLEVELS && levelNumber <= GameController.MAXEXTENDEDSTORYLEVELS && !SingletonMonoBehaviour<SaveGameController>.Instance.unlockedLevels[levelNumber - 1] )
            {
                currentMenu = MenuNotification;
                // This type makes OK load the Shop scene, while Cancel simply closes the notice.
                notificationType = NotificationStoryUnlock;

                objNotification.SetActiveRecursively( true );

                txtNotification.text = Localization.instance.Get( "InAppChapter" ).Replace( "\\n", "\n" );
                txtNotification.Commit();
            }
            else
            {
                // lastMenu is updated here so that a notice raised later from the chapter panel
                // returns to this panel on Cancel.
                currentMenu = MenuChapter;
                lastMenu = currentMenu;
                currentPage = 0;
                SingletonMonoBehaviour<GameController>.Instance.level = levelNumber;

                if ( SingletonMonoBehaviour<GameController>.Instance.level <= GameController.MAXSTORYLEVELS )
                {
                    // Story levels show the story button, the page arrows and the train-part
                    // count. Extended levels hide them, which keeps those chapters on page 0.
                    btnStory.SetActiveRecursively( true );
                    btnLeftStages.active = true;
                    btnRightStages.active = true;
                    lblTrainParts.gameObject.active = true;

                    string text = Localization.instance.Get( "StoryTrainParts" );
                    // The "[xxx]" placeholder becomes the collected parts over the stage count,
                    // for example "4/" followed by MAXSTORYSTAGES when trainParts holds 4.
                    lblTrainParts.text = text.Replace( "[xxx]", SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[levelNumber - 1].ToString() + "/" + GameController.MAXSTORYSTAGES.ToString() );
                    lblTrainParts.Commit();

                    // Play cutscene for first time select level 0.
                    if ( !SingletonMonoBehaviour<SaveGameController>.Instance.playedStoryStages[(SingletonMonoBehaviour<GameController>.Instance.level - 1) * GameController.MAXSTORYSTAGES] )
                    {
                        // When the first stage of this level, at index (level-1)*MAXSTORYSTAGES,
                        // has never been played, the cutscene plays at stage 1 instead. The return
                        // skips sliding in the chapter panel.
                        SingletonMonoBehaviour<GameController>.Instance.stage = 1;

                        // Play Cutscene Here //
                        Application.LoadLevel( "Cutscenes" );

                        return;
                    }

                }
                else
                {
                    btnStory.SetActiveRecursively( false );
                    btnLeftStages.active = false;
                    btnRightStages.active = false;
                    lblTrainParts.gameObject.active = false;
                }

                RefreshStageIcons();
                // Slides the level-select object up to y 1024 to reveal the stage panel, and
                // OnBackToChapter slides it back to 0.
                iTween.MoveTo( objLevelSelect, iTween.Hash( "y", 1024.0f, "time", 0.5f ) );
            }
        }
	}

	/// <summary>
	/// Past MAXEXTENDEDSTORYLEVELS the level wraps to 1, and the carousel then tweens back to x = 0
	/// over one second.
	/// </summary>
	private void OnNextLevel()
	{
        if ( currentMenu == MenuMain )
		{
			if ( SingletonMonoBehaviour<GameController>.Instance.level >= GameController.MAXEXTENDEDSTORYLEVELS )
				SingletonMonoBehaviour<GameController>.Instance.level = 1;
			else
				SingletonMonoBehaviour<GameController>.Instance.level++;

			iTween.MoveTo( objLevelButtons, iTween.Hash( "x", -(SingletonMonoBehaviour<GameController>.Instance.level-1) * 768.0f, "time", 1.0f, "islocal", true ) );
		
			AudioController.Play("Button Press");
			
			DeactivateObjects( imgFlags );
			imgFlags[SingletonMonoBehaviour<GameController>.Instance.level - 1].SetActiveRecursively(true);
		}
	}

	/// <summary>
	/// Below level 1 the level wraps to MAXEXTENDEDSTORYLEVELS, and the carousel tweens to that
	/// last page.
	/// </summary>
	private void OnPrevLevel()
	{
        if ( currentMenu == MenuMain )
		{
			if ( SingletonMonoBehaviour<GameController>.Instance.level <= 1 )
				SingletonMonoBehaviour<GameController>.Instance.level = GameController.MAXEXTENDEDSTORYLEVELS;
			else
				SingletonMonoBehaviour<GameController>.Instance.level--;

			iTween.MoveTo( objLevelButtons, iTween.Hash( "x", -(SingletonMonoBehaviour<GameController>.Instance.level-1) * 768.0f, "time", 1.0f, "islocal", true ) );
			
			AudioController.Play("Button Press");
			
			DeactivateObjects( imgFlags );
			imgFlags[SingletonMonoBehaviour<GameController>.Instance.level - 1].SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Flips between the story and extended stage pages when the current level's extra stages are
	/// unlocked; otherwise it raises the in-app notice that leads to the shop.
	/// </summary>
	private void OnNextStage()
	{
        if ( currentMenu == MenuChapter )
		{	
			AudioController.Play("Button Press");

			bool levelUnlocked = false;

			// Only levels 1 to 6 have an unlock flag, so any other level leaves levelUnlocked
			// false and always shows the notice.
			switch ( SingletonMonoBehaviour<GameController>.Instance.level )
			{
		        case 1:
					if ( SingletonMonoBehaviour<SaveGameController>.Instance.chinaLevelsUnlocked )
						levelUnlocked = true;
					break;
				case 2:
					if ( SingletonMonoBehaviour<SaveGameController>.Instance.japanLevelsUnlocked )
						levelUnlocked = true;
					break;
				case 3:
					if ( SingletonMonoBehaviour<SaveGameController>.Instance.usaLevelsUnlocked )
						levelUnlocked = true;
					break;
				case 4:
					if ( SingletonMonoBehaviour<SaveGameController>.Instance.ukLevelsUnlocked )
						levelUnlocked = true;
					break;
				case 5:
					if ( SingletonMonoBehaviour<SaveGameController>.Instance.italyLevelsUnlocked )
						levelUnlocked = true;
					break;
		        case 6:
					if ( SingletonMonoBehaviour<SaveGameController>.Instance.indoLevelsUnlocked )
						levelUnlocked = true;
					break;
			}
			
			if ( levelUnlocked && currentMenu == MenuChapter )
			{
				// Because this is a toggle, pressing next on page 1 goes back to page 0.
				if ( currentPage == 0 )
                {
					currentPage = 1;
                }
				else
                {
					currentPage = 0;
                }
				
				RefreshStageIcons();
			}
			else
			{
                // lastMenu stays MenuChapter here, so Cancel returns to the stage panel.
                currentMenu = MenuNotification;
                notificationType = NotificationStoryUnlock;

                objNotification.SetActiveRecursively( true );

                txtNotification.text = Localization.instance.Get( "InAppLevels" ).Replace( "\\n", "\n" );
                txtNotification.Commit();
            }
		}
	}

	private void OnBackToMainMenu()
	{
        if ( currentMenu == MenuMain )
		{
			AudioController.Play("Button Press");

            // Back to menu //
            Application.LoadLevel( "MainMenu" );
		}
	}

	private void OnStageSelect( string stage )
	{
        if ( currentMenu == MenuChapter )
		{
			AudioController.Play("Button Press");

            // The parsed number is the absolute stage set by RefreshStageIcons, so extended stages
            // arrive as numbers above MAXSTORYSTAGES.
            SingletonMonoBehaviour<GameController>.Instance.stage = int.Parse( stage );

            // fromMainMenu is set before loading Game, as the other selectors do.
            SingletonMonoBehaviour<GameController>.Instance.fromMainMenu = true;
            Application.LoadLevel( "Game" );
		}
	}

	/// <summary>
	/// Returns from the stage panel to the chapter carousel and makes the main state the return
	/// point for later notices.
	/// </summary>
	private void OnBackToChapter()
	{
        if ( currentMenu == MenuChapter )
		{
            currentMenu = MenuMain;
            lastMenu = currentMenu;

			AudioController.Play("Button Press");
			
			iTween.MoveTo( objLevelSelect, iTween.Hash( "y", 0.0f, "time", 0.5f ) );
		}
	}

    /// <summary>
    /// For a level-lock notice, OK closes the notice and returns to lastMenu. For a store notice,
    /// it switches the type and loads the shop. With no notice active it only plays the sound.
    /// </summary>
    private void OnOKNotification()
    {
        AudioController.Play( "Button Press" );

        if ( notificationType == NotificationLevelUnlock )
        {
            currentMenu = lastMenu;
            notificationType = NotificationNone;

            RefreshChapterIcons();
            objNotification.SetActiveRecursively( false );
        }
        else if ( notificationType == NotificationStoryUnlock )
        {
            notificationType = NotificationLevelUnlock;

            Application.LoadLevel( "Shop" );
        }
    }

	/// <summary>
	/// There is no currentMenu guard, so this closes whichever notice is open and returns to
	/// lastMenu.
	/// </summary>
	private void OnCancelNotification()
    {
        currentMenu = lastMenu;

        AudioController.Play( "Button Press" );

        notificationType = NotificationNone;

        objNotification.SetActiveRecursively( false );
    }

    private void OnStory()
    {
        if ( currentMenu == MenuChapter )
        {
            AudioController.Play( "Button Press" );

            Application.LoadLevel( "Cutscenes" );
        }
    }

    /// <summary>
    /// Escape works as a back button: it leaves the chapter panel, cancels a notice, or in the main
    /// state returns to the MainMenu scene.
    /// </summary>
    private void Update()
    {
        if ( Input.GetKeyDown( KeyCode.Escape ) )
        {
            if ( currentMenu == MenuChapter )
            {
                OnBackToChapter();
            }
            else if ( currentMenu == MenuNotification )
            {
                OnCancelNotification();
            }
            else
            {
                OnBackToMainMenu();
            }
        }
    }
}
