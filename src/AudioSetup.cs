/*
 * Maps sound and music toggle events to full or zero volume on the "SoundFX" and "Music" audio
 * categories, listening only while the component is enabled.
 */
using UnityEngine;

public class AudioSetup : MonoBehaviour
{
	private void OnEnable()
	{
		EventsManager.onEnableSound += OnEnableSound;
		EventsManager.onEnableMusic += OnEnableMusic;
	}
	
	/// <summary>
	/// Unsubscribing matches OnEnable so the static events stop calling this disabled instance.
	/// </summary>
	private void OnDisable()
	{
		EventsManager.onEnableSound -= OnEnableSound;
		EventsManager.onEnableMusic -= OnEnableMusic;
	}
	
	private void OnEnableSound(bool enabled)
	{
		if (enabled)
		{
			AudioController.SetCategoryVolume("SoundFX", 1);
		}
		else
		{
			AudioController.SetCategoryVolume("SoundFX", 0);
		}
	}
	
	private void OnEnableMusic(bool enabled)
	{
		if (enabled)
		{
			AudioController.SetCategoryVolume("Music", 1);
		}
		else
		{
			AudioController.SetCategoryVolume("Music", 0);
		}
	}
}
