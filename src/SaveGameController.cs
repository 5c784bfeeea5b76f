/*
 * Keeps the player's progress, options and store unlocks in memory and persists them with ES2
 * under string keys. Start builds fixed-size defaults, applies chapter unlocks, then overwrites
 * them from saved data unless overrideSave is set. The Save methods write separate groups (first
 * play, options, progress, store); ClearSaveGame, run on a reset event, rebuilds the defaults and
 * writes the first-play and progress groups. Each method catches ES2 errors and logs them, keeping
 * whatever in-memory values were set before the error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaveGameController : SingletonMonoBehaviour<SaveGameController>
{	
	public string playerName = string.Empty;
	public bool firstTimer = true;
	
	public bool 	 	  [] unlockedLevels;
	public bool 	 	  [] unlockedSecretLevels;
	public List<bool> 	   playedStoryStages;
	public List<bool> 	   playedSecretStages;
	public List<int> 	   storyStarsCollected;
	public List<int> 	   extendedStoryStarsCollected;
	public List<int> 	   secretStarsCollected;
	public int[] trainParts;
	public int[] locomotives;
	
	/// <summary>
	/// Not saved or loaded here; when set, RefreshLockedContent unlocks levels 6 and 7 together.
	/// </summary>
	public bool extraContentUnlocked;
	
	public bool indiaChapterUnlocked;
	public bool brazilChapterUnlocked;
	public bool adsRemoved;
	public bool generatorUnlocked;
	public bool chinaLevelsUnlocked;
	public bool japanLevelsUnlocked;
	public bool usaLevelsUnlocked;
	public bool ukLevelsUnlocked;
	public bool italyLevelsUnlocked;
	public bool indoLevelsUnlocked;
	
	private bool mSound = true;
	/// <summary>
	/// Setting either property also raises the EventsManager enable event, so LoadGame's
	/// assignments notify listeners; the save methods read the backing fields.
	/// </summary>
	public bool Sound{
		get { return mSound; }
		set{ mSound = value; EventsManager.EnableSound(value); }
	}

	private bool mMusic = true;
	public bool Music{
		get { return mMusic; }
		set{ mMusic = value; EventsManager.EnableMusic(value); }
	}

	public bool overrideSave = false;
	
	void OnEnable(){
		EventsManager.onResetProfile += ClearSaveGame;
	}
	
	void OnDisable(){
		EventsManager.onResetProfile -= ClearSaveGame;
	}
	
	void Start()
	{
		// Default sizes are 8 story levels, 7 secret levels, 160 story and 140 secret stages, 120
		// extended story entries, 6 train parts and 12 locomotives. ClearSaveGame repeats them and
		// must stay in step.
		unlockedLevels     = new bool[8];
		unlockedSecretLevels = new bool[7];
		playedStoryStages  = new List<bool>(new bool[160]);
		playedSecretStages = new List<bool>(new bool[140]);
		storyStarsCollected = new List<int>(new int[160]);
		extendedStoryStarsCollected = new List<int>(new int[120]);
		secretStarsCollected   = new List<int>(new int[140]);
		trainParts 		   = new int[6];
		locomotives		   = new int[12];

		// Runs before loading so the first level is unlocked even with no save; a loaded
		// storyLevelProgress then replaces the whole array.
		RefreshLockedContent();
		
		if(!overrideSave)
		{
			LoadGame();
		}
	}

	public void SaveFirstPlay()
	{
		try{
			ES2.Save(this.firstTimer, "firstTimer");
			ES2.Save(this.playerName, "playerName");
		}catch(ES2Exception e) { 
			Debug.LogError(e.Message);
		}
	}

	public void SaveOptions()
	{	
		try{	
			ES2.Save(this.mSound, "sound");
			ES2.Save(this.mMusic, "music");	
		}catch(ES2Exception e) { 
			Debug.LogError(e.Message);		
		}
	}

	public void SaveProgress()
	{
		try{	
			ES2.Save(unlockedLevels, "storyLevelProgress");
			ES2.Save(unlockedSecretLevels, "secretLevelProgress");
			ES2.Save(playedStoryStages, "storyStagesProgress");
			ES2.Save(playedSecretStages, "secretStagesProgress");
			ES2.Save(storyStarsCollected, "storyStars");
			ES2.Save(extendedStoryStarsCollected, "extendedStoryStars");
			ES2.Save(secretStarsCollected, "secretStars");
			ES2.Save(trainParts, "trainPartsCollected");
			ES2.Save(locomotives,"locomotivesCollected");
		}catch(ES2Exception e) { 
			Debug.LogError(e.Message);					
		}
	}

	public void SaveStore()
	{
		try{	
			// Chapter flags are folded into unlockedLevels first, and that array is written under
			// the same key SaveProgress uses.
			RefreshLockedContent();
			
			ES2.Save(chinaLevelsUnlocked,		 "moreLevelsChina" );
			ES2.Save(japanLevelsUnlocked, 		 "moreLevelsJapan" );
			ES2.Save(usaLevelsUnlocked, 		 "moreLevelsUSA" );
			ES2.Save(ukLevelsUnlocked, 			 "moreLevelsUK" );
			ES2.Save(italyLevelsUnlocked, 		 "moreLevelsItaly" );
			ES2.Save(indoLevelsUnlocked, 		 "moreLevelsIndo" );
			ES2.Save(indiaChapterUnlocked, 		 "unlockIndiaChapter" );
			ES2.Save(brazilChapterUnlocked,		 "unlockBrazilChapter" );
			ES2.Save(generatorUnlocked, 		 "puzzleGenerator" );
			ES2.Save(adsRemoved, 				 "removeAds" );
			ES2.Save(unlockedLevels, 			 "storyLevelProgress" );
		}catch(ES2Exception e) { 
			Debug.LogError(e.Message);								
		}		
	}
	
	public void LoadGame()
	{
		//load options save
		try{		
		
			if(ES2.Exists("firstTimer")) firstTimer = ES2.Load<bool>("firstTimer");
			if(ES2.Exists("playerName")) playerName = ES2.Load<string>("playerName");
			if(ES2.Exists("sound"))   Sound = ES2.Load<bool>("sound");
			if(ES2.Exists("music"))   Music = ES2.Load<bool>("music");
			
			//Load progress
			if(ES2.Exists("storyLevelProgress")) 	 	{ unlockedLevels = ES2.LoadArray<bool>("storyLevelProgress"); 		 }
			if(ES2.Exists("storyStagesProgress"))    	{ playedStoryStages = ES2.LoadList<bool>("storyStagesProgress");  	 }
			if(ES2.Exists("secretStagesProgress"))    	{ playedSecretStages = ES2.LoadList<bool>("secretStagesProgress");  	 }
			if(ES2.Exists("storyStars")) 			    { 	storyStarsCollected = ES2.LoadList<int>("storyStars");			 }
			if(ES2.Exists("extendedStoryStars")) 		{   extendedStoryStarsCollected = ES2.LoadList<int>("extendedStoryStars"); 		 }

			if(ES2.Exists("secretLevelProgress")) 	 { 
				unlockedSecretLevels = ES2.LoadArray<bool>("secretLevelProgress"); 	
				// For example, a saved array of 5 becomes 7, with the new entries false; a longer
				// one is cut to 7.
				if(unlockedSecretLevels.Length != 7) Array.Resize<bool>(ref unlockedSecretLevels, 7);
			}
			if(ES2.Exists("secretStars")) 			 { 
				secretStarsCollected = ES2.LoadList<int>("secretStars"); 
				// A saved list of 100 gets 40 zero entries appended, reaching 140.
				if( secretStarsCollected.Count != 140 ) secretStarsCollected.AddRange(new int[140-secretStarsCollected.Count]);
			}
			if(ES2.Exists("trainPartsCollected")) 	 		{ trainParts 		 = ES2.LoadArray<int>("trainPartsCollected"); 	 }
			if(ES2.Exists("locomotivesCollected"))   		{ locomotives 		 = ES2.LoadArray<int>("locomotivesCollected"); 	 }
			
			//Extra contents
			if(ES2.Exists("inAppExtras") && ES2.Load<bool>("inAppExtras"))
			{
				indiaChapterUnlocked = true;
				brazilChapterUnlocked = true;
				adsRemoved = true;
				generatorUnlocked = true;
			}
			
			if( ES2.Exists("unlockIndiaChapter") )	   { indiaChapterUnlocked = ES2.Load<bool>("unlockIndiaChapter"); 	 }
			if( ES2.Exists("unlockBrazilChapter") )	   { brazilChapterUnlocked = ES2.Load<bool>("unlockBrazilChapter"); 	 }
			if( ES2.Exists("moreLevelsChina") )			{ chinaLevelsUnlocked = ES2.Load<bool>("moreLevelsChina"); 		 	 }
			if( ES2.Exists("moreLevelsJapan") )			{ japanLevelsUnlocked = ES2.Load<bool>("moreLevelsJapan"); 		 	 }
			if( ES2.Exists("moreLevelsUSA") )			{ usaLevelsUnlocked = ES2.Load<bool>("moreLevelsUSA"); 		 		 }
			if( ES2.Exists("moreLevelsUK") )			{ ukLevelsUnlocked = ES2.Load<bool>("moreLevelsUK"); 		 		 }
			if( ES2.Exists("moreLevelsItaly") )			{ italyLevelsUnlocked = ES2.Load<bool>("moreLevelsItaly"); 		 	 }
			if( ES2.Exists("moreLevelsIndo") )			{ indoLevelsUnlocked = ES2.Load<bool>("moreLevelsIndo");    		 	 }
			if( ES2.Exists("removeAds") )				{ adsRemoved = ES2.Load<bool>("removeAds"); 			   			 }
			if( ES2.Exists("puzzleGenerator") )    		{ generatorUnlocked  = ES2.Load<bool>("puzzleGenerator"); 		     }

		}catch(ES2Exception e) { 
			Debug.LogError(e.Message);
		}
	}

	public void ClearSaveGame()
	{
		firstTimer = true;
		// The name becomes Player 1 here, while a fresh component starts with an empty name.
		playerName = "Player 1";
		
		unlockedLevels     = new bool[8];
		unlockedSecretLevels = new bool[7];
		playedStoryStages  = new List<bool>(new bool[160]);
		playedSecretStages = new List<bool>(new bool[140]);
		storyStarsCollected = new List<int>(new int[160]);
		extendedStoryStarsCollected = new List<int>(new int[120]);
		secretStarsCollected   = new List<int>(new int[140]);
		trainParts 		   = new int[6];
		locomotives		   = new int[12];

		// Chapter flags are not cleared, so purchased chapters stay unlocked; options and store
		// keys are not written again.
		RefreshLockedContent();
		
		SaveFirstPlay();
		SaveProgress();
	}
	
	void RefreshLockedContent()
	{
		//At first chapter, and only first chapter, is unlocked.
		unlockedLevels[0] = true;
		
		// Entries are only ever set to true here, never cleared, and indices 6 and 7 require the
		// array to hold at least 8 entries.
		if( extraContentUnlocked )
		{
			unlockedLevels[6] = true; unlockedLevels[7] = true;
		}
		else
		{
			if( indiaChapterUnlocked ) unlockedLevels[6] = true;
			if( brazilChapterUnlocked ) unlockedLevels[7] = true;
		}
	}
}
