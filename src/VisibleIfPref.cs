/*
 * Activates its object at Awake only when the named PlayerPrefs integer is nonzero; a missing key
 * hides it.
 */
using UnityEngine;

public class VisibleIfPref : MonoBehaviour 
{
	// PUBLIC VARIABLES
	
	public string 	Preference;
	
	// Awake
	void	Awake() 
	{
		bool	enableStatus = (PlayerPrefs.GetInt(Preference,0)!=0);
		
		Debug.Log(("Preference "+Preference+" is "+(enableStatus?"set":"not set")),gameObject);
		
		gameObject.SetActive(enableStatus);
	}
}
