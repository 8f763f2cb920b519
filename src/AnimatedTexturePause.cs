/*
 * Mirrors game pause and unpause events onto the first AnimatedTextureUV found on the same object
 * by setting its bPaused flag.
 */
using UnityEngine;

public class AnimatedTexturePause : MonoBehaviour 
{
	// PRIVATE VARIABLES
	
	private AnimatedTextureUV uvAnimation  = null;
	private bool	isPaused			   = false;
	
	void OnDisable()
	{
	}
		
	// START
	void Start() 
	{		
		// GET ANIMATION(S)
		Component[] components = GetComponents(typeof(AnimatedTextureUV));
		if(components.Length>0) {
			// Only the first match is driven; if there is none, the pause events still update
			// isPaused.
			uvAnimation    = components[0] as AnimatedTextureUV;		
		}
	}

	// GAME PAUSED!
	void OnPauseOnEvent(){
		isPaused=true;
		
		// PAUSE ANIMATION
		if(uvAnimation!=null) {
			uvAnimation.bPaused = true;
		}
	}

	// GAME UNPAUSED!
	void OnPauseOffEvent(){
		isPaused=false;
		
		// UNPAUSE ANIMATION
		if(uvAnimation!=null) {
			uvAnimation.bPaused = false;
		}				
	}
}
