/*
 * Drives one puzzle session from load to result. It reads stage lines from text resources, hands
 * the parsed grid to StageController, scores the finished puzzle into SaveGameController, and then
 * moves to the next stage or to a selector scene. OnEnable hooks the EventsManager events, and in
 * the Game scene it starts the first puzzle at once. The level, stage and grid-size fields are
 * shared with ReadStage, which overwrites the size fields while parsing. Within a level, later
 * stages reuse the cached file: OnNextPuzzle clears fromMainMenu before each StartLevel, so
 * ReadLevel is not called again.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class GameController : SingletonMonoBehaviour<GameController>
{
	public const int MAXSTORYLEVELS = 6;
	public const int MAXEXTENDEDSTORYLEVELS = 8;
	public const int MAXFREEPLAYLEVELS = 6;
	public const int MAXDUELLEVELS = 6;
	public const int MAXSECRETLEVELS = 7;
	/// <summary>
	/// Stages 1 to 20 form the main story of a level. With the extended story, stages 21 to 40 are
	/// stored in a separate star array.
	/// </summary>
	public const int MAXSTORYSTAGES = 20;
	public const int MAXEXTENDEDSTORYSTAGES = 40;
	public const int MAXFREEPLAYSTAGES = 99;
	public const int MAXDUELSTAGES = 10;
	public const int MAXSECRETSTAGES = 20;
	
    /// <summary>
    /// Both level and stage are 1-based. They are used as "value - 1" when indexing files, caches
    /// and save arrays.
    /// </summary>
    public int level = 1;
    public int stage = 1;
 	public int horizontalSize = 5;
	public int verticalSize = 5;
	/// <summary>
	/// ReadStage overwrites these three fields from each stage line. A reset reuses them together
	/// with lastPuzzle.
	/// </summary>
	public int pipePairs = 5;
	
	public int gameMode;
	public float lastFillRate;
	public int lastMoves;
	/// <summary>
	/// This holds the Time.time when the puzzle started until OnConnectionChange turns it into the
	/// elapsed duration.
	/// </summary>
	public float lastGameTime;
	public int lastStars;
	
	/// <summary>
	/// When true, StartLevel reloads the level file into puzzlesCache. When false, the stage comes
	/// from the already cached lines.
	/// </summary>
	public bool fromMainMenu = true;
	
	[HideInInspector] public int gameState;
	
    /// <summary>
    /// Indexed by level - 1 in PlayMusic, so levels 1 to 8 each map to one track name.
    /// </summary>
    [HideInInspector] public string[] musicNames = {"China", "Japan", "USA", "UK", "Italy", "Indonesia", "India", "Brazil"};
 	public string lastScene = string.Empty;
    [HideInInspector] public bool showTrainPart;
    [HideInInspector] public bool showLocomotive;

    [HideInInspector] public StageController stageData;

	private List<string> puzzlesCache;
    /// <summary>
    /// Holds the grid returned by ShowPuzzle, so a restart can show the same puzzle again without
    /// re-reading or re-randomising it.
    /// </summary>
    private float[,] lastPuzzle;
    /// <summary>
    /// Running score across the stages of a duel. It is reset only when the Game scene enables this
    /// component.
    /// </summary>
    private float tempTotalScore;

    void OnEnable()
    {
		// Puzzle-only handlers are wired only in the Game scene. In other scenes the connection
		// handler is removed, and next/quit stay subscribed.
		string thisScene = Application.loadedLevelName;
		
		if (thisScene == "Game")
		{
            gameState = (int)GAMESTATE.PLAYING;
            tempTotalScore = 0f;

            EventsManager.onRestartPuzzle += StartLevel;
            EventsManager.onPausePuzzle += OnPausePuzzle;
			EventsManager.onConnectionChange += OnConnectionChange;
 
			stageData = GameObject.FindGameObjectWithTag("StageController").GetComponent<StageController>();
			
            StartLevel();
		}
		else
        {
            gameState = (int)GAMESTATE.INVALID;
			EventsManager.onConnectionChange -= OnConnectionChange;
		}
		
		EventsManager.onNextPuzzle += OnNextPuzzle;
        EventsManager.onQuitPuzzle += OnQuitPuzzle;
	}

	void OnDisable ()
    {
        // Records the scene that was loaded when this component was disabled, so other code can
        // see where the player came from.
        lastScene = Application.loadedLevelName;
        
		EventsManager.onNextPuzzle -= OnNextPuzzle;
		EventsManager.onRestartPuzzle -= StartLevel;
		EventsManager.onPausePuzzle -= OnPausePuzzle;
        EventsManager.onQuitPuzzle -= OnQuitPuzzle;
	}

    /// <summary>
    /// Loads a text resource such as "SM-3" and caches one puzzle per line. Line n becomes stage n
    /// in ReadStage. Only IOException is caught and logged.
    /// </summary>
    private void ReadLevel (string filename)
    {
        try
        {
            TextAsset textAsset = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
            StringReader stringReader = new StringReader(textAsset.text);
            puzzlesCache = new List<string>(30);
            string line;
            while ((line = stringReader.ReadLine()) != null)
            {
                puzzlesCache.Add(line);
            }
            stringReader.Close();
        }
        catch (IOException ex)
        {
            Debug.LogError(ex.Message);
        }
    }
 
	/// <summary>
	/// Parses the 1-based stage line as "pairs,width,height," followed by width*height cell codes.
	/// It returns null on any parse or size mismatch. Values parsed before a failure still
	/// overwrite the size fields.
	/// </summary>
	private float[,] ReadStage (int stageNumber)
	{
        if (puzzlesCache.Count == 0)
        {
            Debug.LogError("Please fill the puzzle cache first");
            return null;
        }

        // stageNumber equal to Count is still valid, because the lookup uses stageNumber - 1.
        if (stageNumber > puzzlesCache.Count)
        {
            Debug.LogError("Stage number exceeds the available stages");
            return null;
        }

		if (stageNumber <= 0)
		{
            Debug.LogError("Stage number is invalid");
			return null;
		}

        string levelEntry = puzzlesCache[stageNumber-1];

        string[] entries = levelEntry.Split(',');

        if (!int.TryParse(entries[0], out pipePairs))
        {
            Debug.LogError("Error reading total pairs");
            return null;
        }

        if (!int.TryParse(entries[1], out horizontalSize))
        {
            Debug.LogError("Error reading horizontal size");
            return null;
        }

        if (!int.TryParse(entries[2], out verticalSize))
        {
            Debug.LogError("Error reading vertical size");
            return null;
        }

        // Example: a 5x5 grid needs 25 cells plus 3 header values, so the line must split into
        // exactly 28 entries.
        if ((horizontalSize * verticalSize + 3) != entries.Length)
        {
            Debug.LogError("Horizontal size and vertical size in file does not match with the data");
            return null;
        }

        float[,] tempPuzzle = new float[horizontalSize, verticalSize];

        // Cells start after the three header values and fill column index j fastest. For a 2x3
        // grid, entries 3 to 8 go to [0,0],[0,1],[0,2],[1,0],[1,1],[1,2].
        int counter = 3;
        for (int i = 0; i < horizontalSize; i++)
            for (int j = 0; j < verticalSize; j++)
            {
                if (!float.TryParse(entries[counter], out tempPuzzle[i,j]))
                {
                    Debug.LogError("Unrecognized code in the file");
                    return null;
                }

                counter++;
            }

        return tempPuzzle;
	}
	
	/// <summary>
	/// Shows a puzzle for the current mode. With isReset, it replays a copy of lastPuzzle with the
	/// sizes from the last parse. Otherwise it loads stage data (or a random grid), stores what
	/// ShowPuzzle returns and starts the level's music.
	/// </summary>
	private void StartLevel(bool isReset = false)
	{
        if (gameMode < (int)GAMEMODE.CAMPAIGN && gameMode > (int)GAMEMODE.DUEL)
        {
            Debug.Log("Unknown gameMode");
            return;
        }

        // Unpausing first restores the time scale, so lastGameTime below is a normal Time.time
        // reading.
        OnPausePuzzle(false);

        lastGameTime = Time.time;
		stageData.AllowInteraction = true;

        if (gameMode == (int)GAMEMODE.CAMPAIGN)
        {
			if (fromMainMenu)
			{
	            // Campaign files allow up to 8 levels, while played-stage tracking below covers
	            // only the first 6 levels with 20 stages each.
	            if ((level <= 0) || (level > MAXEXTENDEDSTORYLEVELS))
	            {
	                Debug.Log("Maximum level reached");
	                return;
	            }
	            ReadLevel ("SM-"+level);
			}

            if (isReset)
            {
                // ShowPuzzle receives a clone, so lastPuzzle keeps the grid as first shown and can
                // be reset again later.
                stageData.ShowPuzzle((float[,])lastPuzzle.Clone(), horizontalSize, verticalSize, pipePairs, level);
            }
            else
            {
                if (level <= MAXSTORYLEVELS && stage <= MAXSTORYSTAGES)
                    SingletonMonoBehaviour<SaveGameController>.Instance.playedStoryStages[(level-1) * MAXSTORYSTAGES + stage - 1] = true;
                
                float[,] tempPuzzle = ReadStage (stage);
                lastPuzzle = stageData.ShowPuzzle(tempPuzzle, horizontalSize, verticalSize, pipePairs, level);

                PlayMusic(level);
            }
        }
        else if (gameMode == (int)GAMEMODE.FREEPLAY)
        {
			if (fromMainMenu)
			{
	            if ((level <= 0) || (level > MAXFREEPLAYLEVELS))
	            {
	                Debug.Log("Maximum level reached");
	                return;
	            }
	            ReadLevel ("FP-"+level);
			}

            if (isReset)
            {
                stageData.ShowPuzzle((float[,])lastPuzzle.Clone(), horizontalSize, verticalSize, pipePairs, level);
            }
            else
            {
                float[,] tempPuzzle = ReadStage (stage);
                lastPuzzle = stageData.ShowPuzzle(tempPuzzle, horizontalSize, verticalSize, pipePairs, level);

                PlayMusic(level);
            }
        }
        else if (gameMode == (int)GAMEMODE.RANDOM)
        {
            if (isReset)
            {
                stageData.ShowPuzzle((float[,])lastPuzzle.Clone(), horizontalSize, verticalSize, pipePairs, level);
            }
            else
            {
                // Random mode reads no file. The current horizontalSize, verticalSize and
                // pipePairs decide the generated grid.
                lastPuzzle = stageData.RandomPuzzle(horizontalSize, verticalSize, pipePairs, level);
                PlayMusic(level);
            }
        }
        else if (gameMode == (int)GAMEMODE.DUEL)
        {
            if (fromMainMenu)
            {
	            if ((level <= 0) || (level > MAXDUELLEVELS))
	            {
	                Debug.Log("Maximum level reached");
	                return;
	            }
	            ReadLevel ("DUEL-"+level);
			}

            if (isReset)
            {
                stageData.ShowPuzzle((float[,])lastPuzzle.Clone(), horizontalSize, verticalSize, pipePairs, level);
            }
            else
            {
                float[,] tempPuzzle = ReadStage (stage);
                lastPuzzle = stageData.ShowPuzzle(tempPuzzle, horizontalSize, verticalSize, pipePairs, level);

                PlayMusic(level);
            }
        }
        else if (gameMode == (int)GAMEMODE.SECRET)
        {
			if (fromMainMenu)
			{
	            if ((level <= 0) || (level > MAXSECRETLEVELS))
	            {
	                Debug.Log("Maximum level reached");
	                return;
	            }
	            ReadLevel ("SS-"+level);
			}

            if (isReset)
            {
                stageData.ShowPuzzle((float[,])lastPuzzle.Clone(), horizontalSize, verticalSize, pipePairs, level);
            }
            else
            {
                if (level <= MAXSTORYLEVELS && stage <= MAXSECRETSTAGES)
                    SingletonMonoBehaviour<SaveGameController>.Instance.playedSecretStages[(level-1) * MAXSECRETSTAGES + stage - 1] = true;
                
                float[,] tempPuzzle = ReadStage(stage);
                lastPuzzle = stageData.ShowPuzzle(tempPuzzle, horizontalSize, verticalSize, pipePairs, level);

                PlayMusic(level);
            }

        }
        
        // Raised on every path through the mode branches that does not return early, including
        // resets.
        EventsManager.LevelStarting();
	}
	
	/// <summary>
	/// Takes a 1-based id and skips playback if that track is already playing, so moving between
	/// stages of one level keeps the music running.
	/// </summary>
	private void PlayMusic (int musicId)
	{	
		if (musicId > musicNames.Length || musicId <= 0)
		{
			Debug.LogError("No such music found.");
			return;
		}

		if (!AudioController.IsPlaying(musicNames[musicId-1]))
		{
			AudioController.PlayMusic(musicNames[musicId-1]);
		}
	}
	
	/// <summary>
	/// Records the best star count for the stage. Campaign progress (train parts, locomotives,
	/// unlocks) changes only when a stage in levels 1 to 6 first reaches 3 stars.
	/// </summary>
	private void CalculateScore ()
	{
        showTrainPart = false;
        showLocomotive = false;


        if (gameMode == (int)GAMEMODE.CAMPAIGN)
        {
            if (stage <= MAXSTORYSTAGES)
            {
                // Flat index into main-story stars, using the same 20-per-level layout as
                // playedStoryStages.
                if (SingletonMonoBehaviour<SaveGameController>.Instance.storyStarsCollected[(level-1) * MAXSTORYSTAGES + stage - 1] < lastStars)
                {
                    SaveGameController.Instance.storyStarsCollected[(level-1) * MAXSTORYSTAGES + stage - 1] = lastStars;

                    if (level <= MAXSTORYLEVELS && stage <= MAXSTORYSTAGES)
                    {
                        // A part is added only when stars improve to 3, so each story stage can
                        // add at most one train part.
                        if (lastStars == 3)
                        {
                            SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[level-1]++;
                            showTrainPart = true;

                            //Set Duel Locomotive 
                            if (SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[level-1] == MAXDUELSTAGES)
                            {
                                if (SingletonMonoBehaviour<SaveGameController>.Instance.locomotives[(level-1)*2] != (int)LOCOSTATE.FIXED)
                                {
                                    SingletonMonoBehaviour<SaveGameController>.Instance.locomotives[(level-1)*2] = (int)LOCOSTATE.FIXED;
                                    showLocomotive = true;
                                    EventsManager.GetLoco((level-1) * 2);
                                }
                            }
                            else if (SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[level-1] < MAXDUELSTAGES)
                            {
                                if (SingletonMonoBehaviour<SaveGameController>.Instance.locomotives[(level-1)*2] == (int)LOCOSTATE.OBTAINED)
                                {
                                    SingletonMonoBehaviour<SaveGameController>.Instance.locomotives[(level-1)*2] = (int)LOCOSTATE.CONSTRUCTED;
                                }
                            }

                            //Set Story Locomotive 
                            if (SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[level-1] == MAXSTORYSTAGES)
                            {
                                if (SingletonMonoBehaviour<SaveGameController>.Instance.locomotives[(level-1)*2 + 1] != (int)LOCOSTATE.FIXED)
                                {
                                    SingletonMonoBehaviour<SaveGameController>.Instance.locomotives[(level-1)*2 + 1] = (int)LOCOSTATE.FIXED;
                                    showLocomotive = true;
                                    EventsManager.GetLoco((level-1) * 2 + 1);
                                }
                            }
                            else if (SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[level-1] < MAXSTORYSTAGES && SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[level-1] > MAXDUELSTAGES)
                            {
                                if (SingletonMonoBehaviour<SaveGameController>.Instance.locomotives[(level-1)*2 + 1] == (int)LOCOSTATE.OBTAINED)
                                {
                                    SingletonMonoBehaviour<SaveGameController>.Instance.locomotives[(level-1)*2 + 1] = (int)LOCOSTATE.CONSTRUCTED;
                                }
                            }
                        }
                            
                        // Ten or more parts unlock the next level. index level is the entry after
                        // this level's own index level-1. Level 6 unlocks nothing here.
                        if (SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[level-1] >= MAXDUELSTAGES && !SingletonMonoBehaviour<SaveGameController>.Instance.unlockedLevels[level] && level < MAXSTORYLEVELS)
                        {
                            SingletonMonoBehaviour<SaveGameController>.Instance.unlockedLevels[level] = true;
                        }
                    }
                }
            }
            else if (stage > MAXSTORYSTAGES  && stage <= MAXEXTENDEDSTORYSTAGES)
            {
                // Extended stages 21 to 40 map to 20 slots per level. Example: level 2, stage 25
                // gives 20 + 25 - 20 - 1 = 24.
                if (SingletonMonoBehaviour<SaveGameController>.Instance.extendedStoryStarsCollected[(level-1) * MAXSTORYSTAGES + stage - MAXSTORYSTAGES - 1] < lastStars)
                {
                    SingletonMonoBehaviour<SaveGameController>.Instance.extendedStoryStarsCollected[(level-1) * MAXSTORYSTAGES + stage - MAXSTORYSTAGES - 1] = lastStars;
                }
            }
        }
        else if (gameMode == (int)GAMEMODE.SECRET)
        {
            // Secret stars use the 20-per-level layout of playedSecretStages and keep only the
            // higher count.
            if (SingletonMonoBehaviour<SaveGameController>.Instance.secretStarsCollected[(level-1) * MAXSECRETSTAGES + stage - 1] < lastStars)
            {
                SingletonMonoBehaviour<SaveGameController>.Instance.secretStarsCollected[(level-1) * MAXSECRETSTAGES + stage - 1] = lastStars;
            }
        }
    }
	
	/// <summary>
	/// Called on every connection change. The puzzle is treated as finished once all pairs are
	/// connected.
	/// </summary>
	private void OnConnectionChange (int connectedPairs, int totalPairs)
	{
		if (connectedPairs >= totalPairs)
		{	
			// Interaction is blocked before scoring, so no moves can change the counts read below.
			stageData.AllowInteraction = false;

            gameState = (int)GAMESTATE.COMPLETE;
			
			// Time.time is scaled time, and pausing sets a tiny time scale, so paused periods add
			// almost nothing to this duration.
			lastGameTime = Time.time - lastGameTime;
			lastFillRate = stageData.PercentComplete;
			lastMoves = stageData.Moves;
			
			// A full fill plus at most connectedPairs moves gives 3 stars, one of the two gives 2, and
			// neither gives 1. Example: fill 1.0 with 7 moves against 5 pairs gives 2.
			if ((lastFillRate >= 1) || (lastMoves <= connectedPairs))
			{
				if ((lastFillRate >= 1) && (lastMoves <= connectedPairs))
				{
					lastStars = 3;
				}
				else
				{
					lastStars = 2;
				}
			}
			else
			{
				lastStars = 1;
			}

            // Scoring runs before SaveProgress, so the updated stars and parts are included in the
            // save.
            CalculateScore();

			EventsManager.LevelEnding();
			AudioController.Play("Congratulations");
            SingletonMonoBehaviour<SaveGameController>.Instance.SaveProgress();
        }
	}
	
	/// <summary>
	/// Advances stage first, then decides from the new stage whether to play it, change level, show
	/// the cutscene scene or return to a selector.
	/// </summary>
	private void OnNextPuzzle ()
    {
        stage++;

		if (gameMode == (int)GAMEMODE.CAMPAIGN)
		{
	        // On the last story level with all 20 parts, finishing any stage loads the Cutscenes
	        // scene instead of continuing.
	        if ((level == MAXSTORYLEVELS) && (SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[level-1] >= MAXSTORYSTAGES))
	        {     
	            Application.LoadLevel("Cutscenes");
	        }
	        else if (stage <= MAXSTORYSTAGES)
	        {
				fromMainMenu = false;
	            StartLevel(false);
	        }
	        else if (stage == MAXSTORYSTAGES + 1)
	        {
	            if (level < MAXSTORYLEVELS && SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[level-1] > MAXDUELSTAGES)
	            {
	                level++;
	                stage = 1;
	                Application.LoadLevel("Cutscenes");
	            }
	            else
	            {
           	        OnQuitPuzzle(3);
	            }
	        }
	        else if (stage <= MAXEXTENDEDSTORYSTAGES)
			{
				fromMainMenu = false;
	            StartLevel(false);
			}
	        else
	        {
	            OnQuitPuzzle(3);
	        }
	    }
		else if (gameMode == (int)GAMEMODE.FREEPLAY)
		{
			if (stage <= MAXFREEPLAYSTAGES)
			{
				fromMainMenu = false;
				StartLevel(false);
			}
			else
			{
				OnQuitPuzzle(3);
			}
		}
		else if (gameMode == (int)GAMEMODE.RANDOM)
		{
			fromMainMenu = false;
			StartLevel(false);
		}
		else if (gameMode == (int)GAMEMODE.DUEL)
		{
            // Adds this puzzle's duel score: stars times pairs*10 per second, plus grid area.
            // Example: 3 stars, 5 pairs in 25 seconds, on a 5x5 grid, gives 3*(50/25) + 25 = 31.
            tempTotalScore += (lastStars * (pipePairs*10/lastGameTime) + (horizontalSize * verticalSize));

			if (stage <= MAXDUELSTAGES)
			{
				fromMainMenu = false;
				StartLevel(false);
			}
			else
			{
				OnQuitPuzzle(3);
            }
        }
		else if (gameMode == (int)GAMEMODE.SECRET)
		{
			if (stage <= MAXSECRETSTAGES)
			{
				fromMainMenu = false;
				StartLevel(false);
			}
			else
			{
				OnQuitPuzzle(3);
			}
		}
	}
	
	/// <summary>
	/// True pauses and false resumes. The scale is set near zero, which nearly stops Time.time so
	/// the play-time measurement barely advances while paused.
	/// </summary>
	private void OnPausePuzzle (bool state)
	{	
		if (state)
		{
			gameState = (int)GAMESTATE.PAUSED;
			stageData.AllowInteraction = false;
			Time.timeScale = .00001f;
		}
		else
		{
			gameState = (int)GAMESTATE.PLAYING;
			stageData.AllowInteraction = true;
			Time.timeScale = 1f;
		}
	}

    private void OnQuitPuzzle (int buttonId)
	{
		// Resumes first, so the next scene does not load with the near-zero time scale.
		OnPausePuzzle(false);
		if (gameMode == (int)GAMEMODE.CAMPAIGN)
		{
			Application.LoadLevel("CampaignSelector");
		}
		else if (gameMode == (int)GAMEMODE.FREEPLAY)
		{
			Application.LoadLevel("FreePlaySelector");
		}
		else if (gameMode == (int)GAMEMODE.RANDOM)
		{
			Application.LoadLevel("RandomSelector");
		}
		else if (gameMode == (int)GAMEMODE.DUEL)
		{
            // Button 2 adds the current puzzle's duel score before leaving. OnNextPuzzle passes 3,
            // having already added it.
            if (buttonId == 2)
            {
                tempTotalScore += (lastStars * (pipePairs*10/lastGameTime) + (horizontalSize * verticalSize));
            }
			Application.LoadLevel("MainMenu");
		}
		else if (gameMode == (int)GAMEMODE.SECRET)
		{
			Application.LoadLevel("SecretSelector");
		}
	}
}
