/*
 * Returns to the main menu scene with a button sound, when the button is pressed or Escape is hit.
 */
using UnityEngine;

public class CreditsController : MonoBehaviour 
{
	private void OnMainMenu()
	{
        AudioController.Play( "Button Press" );
		Application.LoadLevel( "MainMenu" );
	}

    private void Update()
    {
        if ( Input.GetKeyDown( KeyCode.Escape ) )
            OnMainMenu();
    }
}
