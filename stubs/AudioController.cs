// Stand-in for the audio toolkit's AudioController: no sound device; keeps the playing music and each category's volume, and prints what plays while its category is audible.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PlayMusic plays in the "Music" category, Play (sound effects) in "SoundFX" (the categories AudioSetup sets).
/// Prints "MUSIC name" / "SOUND name" only while that category's volume is above 0; music kept while
/// silent prints again when its category becomes audible.
/// </summary>
public static class AudioController
{
	public const string MusicCategory = "Music";
	public const string SoundCategory = "SoundFX";

	static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();

	/// <summary>The music playing now (null when none).</summary>
	public static string CurrentMusic { get; private set; }

	public static float GetCategoryVolume(string category)
	{
		float v;
		return volumes.TryGetValue(category, out v) ? v : 1f;
	}

	public static void SetCategoryVolume(string category, float volume)
	{
		bool wasAudible = GetCategoryVolume(category) > 0f;
		volumes[category] = volume;
		if (category == MusicCategory && !wasAudible && volume > 0f && CurrentMusic != null)
			Engine.Print("MUSIC " + CurrentMusic);
	}

	public static void PlayMusic(string name)
	{
		CurrentMusic = name;
		if (GetCategoryVolume(MusicCategory) > 0f) Engine.Print("MUSIC " + name);
	}

	public static void Play(string name)
	{
		if (GetCategoryVolume(SoundCategory) > 0f) Engine.Print("SOUND " + name);
	}

	/// <summary>True for the current music (sound effects are over at once).</summary>
	public static bool IsPlaying(string name)
	{
		return name != null && name == CurrentMusic;
	}

	/// <summary>For tests: no music, every category at full volume.</summary>
	public static void Reset()
	{
		volumes.Clear();
		CurrentMusic = null;
	}
}
