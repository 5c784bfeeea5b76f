/*
 * Sends reward moments to one of two services depending on the player's country. When the detected
 * country code is in a short list, events go to SocialController's Gimmie events; otherwise they
 * go to Kiip moments. It listens for locomotive and end-of-level events only while enabled. It
 * passes the country to GimmieBinding at start and again whenever a country-detected event
 * arrives.
 */
using UnityEngine;

public class RewardsManager : MonoBehaviour {
	
	string 	_countryId;
	
	void OnEnable(){
		EventsManager.onGetLoco 	 		+= OnGetLoco;
		EventsManager.onRewardsEndLevel 	+= OnRewardsEndLevel;
		EventsManager.onCountryDetectedHandler += OnCountryDetection;
	}
	
	void OnDisable(){
		EventsManager.onGetLoco 			-= OnGetLoco;
		EventsManager.onRewardsEndLevel 	-= OnRewardsEndLevel;
		EventsManager.onCountryDetectedHandler -= OnCountryDetection;
	}
	
	void Start(){
		_countryId = DetectLocale.DetectCountry().ToUpper();
		
		GimmieBinding.UpdateCountry(_countryId);
	}
	
	void OnCountryDetection( string countryId ){
		GimmieBinding.UpdateCountry(countryId);
	}
	
	void OnGetLoco( int locoId ){
		
		if (checkCountryValid()){
			Debug.Log("Gimmie rewards on end level");
			SocialController.Instance.EventGimmie("did_get_loco");	
		}else{
			
			Debug.Log("Trying to contact Kiip") ;
			
			Kiip.saveMoment("unlock-locomotive");
			
		}
	}
	
	void OnRewardsEndLevel(){
		
		if (checkCountryValid()){
			Debug.Log("Gimmie rewards on end level");
			SocialController.Instance.EventGimmie("did_finish_level");			
		}else{
			Debug.Log("use kiip");

			Kiip.saveMoment("unlock-level");
		}

	}
	
	public bool checkCountryValid(){
		// The country is detected again on every call and overwrites _countryId; only these four
		// upper-case codes pass, which is why ToUpper is needed.
		_countryId = DetectLocale.DetectCountry().ToUpper();
		Debug.Log("Country "+_countryId);
		if (_countryId == "ID" || _countryId == "PH"||_countryId == "MY" || _countryId == "SG" )
			return true;
		return false;
	}
}
