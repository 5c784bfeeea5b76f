/*
 * Plays the intro, a chapter cutscene or the outro, chosen from the current level and saved
 * progress, and then moves on to Game or CampaignSelector. PlayCutscene shows the current display
 * and restarts a timer. OnNextSequence is called by a button, or by Update after 25 seconds. It
 * fades the current display out through the DisableCutscene coroutine and advances. The intro
 * steps through introSequences and then carries on into chapter cutscene 1. DisableCutscene
 * changes scene only once lastSequence has been set, by the final advance or by Skip.
 */
using UnityEngine;
using System.Collections;

public class CutscenesController : MonoBehaviour 
{
	/// <summary>
	/// These are the values of cutsceneType, and OnNextSequence switches an intro to TypeCutscene
	/// when it runs out of displays.
	/// </summary>
	private const int	TypeIntro = 1;
	private const int	TypeCutscene = 2;
	private const int	TypeOutro = 3;

	// Cutscene type: 1 - Intro, 2 - Chapter, 3 - End of Chapter.
	public int 			cutsceneType;
	
	// Cutscene index (intro sequence or a specific chapter)
	public int 			sequence;

    public GameObject   grpIntro;
    public GameObject   grpCutscene; 
    public GameObject   grpOutro;
    /// <summary>
    /// These are the intro displays, addressed by the 1-based sequence as
    /// introSequences[sequence-1].
    /// </summary>
    public GameObject[] introSequences;
    public GameObject   btnSkip;

    /// <summary>
    /// This is true when the level's first stage has not been played yet. It sends the end of the
    /// scene to Game and sends Escape during the intro to MainMenu.
    /// </summary>
    private bool        firstTime;

    /// <summary>
    /// Update advances automatically once more than 25 seconds have passed since this time.
    /// </summary>
    private float       lastDisplayTime;

    private bool        lastSequence;

	// Use this for initialization
    private void Start() 
	{
        lastSequence = false;
        lastDisplayTime = Time.time;

        grpIntro.SetActiveRecursively(false);
        grpCutscene.SetActiveRecursively(false);
        grpOutro.SetActiveRecursively(false);

        // The index is the first stage of the current level, the same check CampaignSelector uses
        // before loading this scene.
        if ( !SingletonMonoBehaviour<SaveGameController>.Instance.playedStoryStages[(SingletonMonoBehaviour<GameController>.Instance.level - 1) * GameController.MAXSTORYSTAGES] )
            firstTime = true;

        if ( SingletonMonoBehaviour<GameController>.Instance.level == 1 )
		{
            cutsceneType = TypeIntro;
            // Level 1 always plays the intro, and only the intro shows Skip.
            btnSkip.SetActiveRecursively( true );
        }
        else if ( SingletonMonoBehaviour<GameController>.Instance.level == 20 && SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[SingletonMonoBehaviour<GameController>.Instance.level - 1] >= 20 ||
                  SingletonMonoBehaviour<GameController>.Instance.level == GameController.MAXSTORYLEVELS && SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[SingletonMonoBehaviour<GameController>.Instance.level - 1] >= GameController.MAXSTORYSTAGES ) // End of chapter.
        {
            // The outro plays for level 20 with at least 20 train parts, or for level
            // MAXSTORYLEVELS with at least MAXSTORYSTAGES parts. Since && binds tighter than ||,
            // each level-and-parts pair is tested as one condition.
            cutsceneType = TypeOutro;
            btnSkip.SetActiveRecursively( false );
        }
        else // Chapter cutscene.
        {
            cutsceneType = TypeCutscene;
            // A chapter cutscene uses the level number to pick its art and text, so level 3 shows
            // sprite "cutscene-3" with text "Cutscene-3".
            sequence = SingletonMonoBehaviour<GameController>.Instance.level;
            btnSkip.SetActiveRecursively( false );
        }

        if ( cutsceneType == TypeIntro || cutsceneType == TypeOutro )
            sequence = 1;

        PlayCutscene();
	}

    private void PlayCutscene()
    {
        if ( cutsceneType == TypeIntro )
		{
            introSequences[sequence-1].SetActiveRecursively( true );
            // The second intro display puts the player's name in place of "[xxx]" and turns
            // literal backslash-n into newlines.
            if ( sequence == 2 )
            {
                tk2dTextMesh lblText = introSequences[sequence - 1].GetComponentInChildren<tk2dTextMesh>();
                lblText.text = Localization.instance.Get( "Intro4-1" ).Replace( "[xxx]", SingletonMonoBehaviour<SaveGameController>.Instance.playerName ).Replace("\\n", "\n");
                lblText.Commit();
            }

        } 
        else if ( cutsceneType == TypeCutscene )
        {
            grpCutscene.SetActiveRecursively( true );

            tk2dSprite imgSprite = grpCutscene.GetComponentInChildren<tk2dSprite>();

            tk2dTextMesh lblText = grpCutscene.GetComponentInChildren<tk2dTextMesh>();

            // The sprite and the text are taken from the first tk2dSprite and tk2dTextMesh under
            // the group, so the group must hold one of each.
            imgSprite.spriteId = imgSprite.GetSpriteIdByName( "cutscene-" + sequence );

            lblText.text = Localization.instance.Get( "Cutscene-" + sequence ).Replace( "[xxx]", SingletonMonoBehaviour<SaveGameController>.Instance.playerName ).Replace("\\n", "\n");
            lblText.Commit();

        } 
        else if ( cutsceneType == TypeOutro ) 
        {
            grpOutro.SetActiveRecursively( true );
	    }

        // The timer restarts on every display, so each one gets its own 25 seconds before the
        // automatic advance.
        EventsManager.CutsceneStart( cutsceneType );
        lastDisplayTime = Time.time;
    }

    /// <summary>
    /// Broadcasts OnFadeOut so that child FadeIn or MoveText components fade out over one second,
    /// then hides the display. On the last sequence it also clears the first-play flag, saves, and
    /// loads the next scene.
    /// </summary>
    private IEnumerator DisableCutscene( GameObject curScene )
    {
        curScene.BroadcastMessage( "OnFadeOut", SendMessageOptions.DontRequireReceiver );

        yield return new WaitForSeconds( 1.0f );

        curScene.SetActiveRecursively( false );

        if ( lastSequence )
        {
            EventsManager.CutsceneEnd( cutsceneType );

            SingletonMonoBehaviour<SaveGameController>.Instance.firstTimer = false;
            SingletonMonoBehaviour<SaveGameController>.Instance.SaveFirstPlay();

            // The game loads when this is the first visit, or when the player came from Game and
            // this is not the outro; otherwise the player returns to the selector.
            if ( firstTime || ( SingletonMonoBehaviour<GameController>.Instance.lastScene == "Game" && cutsceneType != TypeOutro ) )
            {
                SingletonMonoBehaviour<GameController>.Instance.fromMainMenu = true;
                Application.LoadLevel( "Game" );
            }
            else
                Application.LoadLevel( "CampaignSelector" );
        }
    }

    /// <summary>
    /// The old display fades inside its coroutine while the next one is shown at once, so the two
    /// overlap for the one-second fade.
    /// </summary>
    private void OnNextSequence()
    {
        if ( cutsceneType == TypeIntro )
        {
            // After the last intro display, the intro continues into chapter cutscene 1
            // instead of ending.
            if ( sequence >= introSequences.Length )
            {
				// After the last intro display, the outgoing display fades while chapter cutscene
				// 1 plays in the same scene; lastSequence stays false, so the scene does not
				// change yet.
				StartCoroutine( "DisableCutscene", introSequences[sequence-1] );

				cutsceneType = TypeCutscene;
                sequence = 1;

                PlayCutscene();
            }
            else
            {
				StartCoroutine( "DisableCutscene", introSequences[sequence-1] );

                sequence++;
                PlayCutscene();
            }
        }
        else if ( cutsceneType == TypeCutscene || cutsceneType == TypeOutro )
        {
            lastSequence = true;
            // Restarts the 25-second count, so the auto-advance ends the scene only once.
            lastDisplayTime = Time.time;
            StartCoroutine( "DisableCutscene", cutsceneType == TypeOutro ? grpOutro : grpCutscene );
        }
    }

    /// <summary>
    /// Only the intro can be skipped, and doing so marks the last sequence so that the fade-out
    /// goes straight to the next scene.
    /// </summary>
    private void OnSkip()
    {
        if ( cutsceneType == TypeIntro )
        {
            lastSequence = true;
            StartCoroutine( "DisableCutscene", introSequences[sequence-1] );
        }
    }

    private void Update()
    {
        if ( Time.time - lastDisplayTime > 25.0f )
            OnNextSequence();

        // Escape leaves right away without running DisableCutscene's save: a first-time intro goes
        // to MainMenu, and anything else goes to CampaignSelector.
        if ( Input.GetKeyDown( KeyCode.Escape ) )
        {
            if ( cutsceneType == TypeIntro && firstTime )
            {
                Application.LoadLevel( "MainMenu" );
            }
            else
            {
                Application.LoadLevel( "CampaignSelector" );
            }
        }
    }
}
