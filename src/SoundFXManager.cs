/*
 * Spawns sound prefabs from a single shared instance. pfbSounds is indexed by the integer value of
 * eSoundFX, so entry i must hold the sound for enum value i. PlaySound does nothing for
 * FX_NO_SOUND or when SoundOn is not above 0. It logs and returns for an index outside the array
 * or an entry with no prefab.
 */
using System;
using UnityEngine;

public class SoundFXManager : MonoBehaviour
{
	public static SoundFXManager instance;
	
	public SoundEntry[] pfbSounds;

    //array of available sounds
    [Serializable]
    public class SoundEntry
    {
        /// <summary>
        /// PlaySound finds entries by position, not by this field.
        /// </summary>
        public eSoundFX Type;
        public GameObject pfbSound;
    }

    // types of sounds
    // WARNING: It's critical Unity's object reference list to be in the same order as the enums below.
    [Serializable]
    public enum eSoundFX
    {
		FX_BARRELEXPLOSION,
		FX_BARRELDROPPED,

        FX_TRIX,
        FX_SPEEDBURST,
        FX_HEARTMAGNET,
        FX_DIRECTSPELL,
        FX_HOMINGSPELL,
        FX_SHIELD,
        FX_POWEROFSIRENIX,
        
        FX_BLOOM_START,
        FX_STELLA_START,
        
        FX_BLOOM_NICE,
        FX_STELLA_NICE,
        
        FX_BLOOM_HIT,
        FX_STELLA_HIT,
        
        FX_NEWLAP,
        
        FX_TRIT_HIT_BY_PLAYER,
        FX_TRIT_LAUGH,
        FX_TRIT_ROAR,
        FX_TRIT_SPELL_HIT,
        FX_TRIT_SPELL_THROW,
        
        FX_FLORA_START,
        FX_FLORA_NICE,
        FX_FLORA_HIT,

		FX_AISHA_START,
        FX_AISHA_NICE,
        FX_AISHA_HIT,

		FX_MUSA_START,
        FX_MUSA_NICE,
        FX_MUSA_HIT,

		FX_TECNA_START,
        FX_TECNA_NICE,
        FX_TECNA_HIT,

		FX_DAPHNE_START,
        FX_DAPHNE_NICE,
        FX_DAPHNE_HIT,

        /// <summary>
        /// Values are array positions, so inserting one shifts every later index and the pfbSounds
        /// array must be reordered to match.
        /// </summary>
        FX_NO_SOUND
    }

    void Awake()
    {
		instance = this;
	}

    void Start()
    {

    }

    //plays a sound
    public void PlaySound( eSoundFX sfx, Vector3 spawnPosition ) 
    {
		if (sfx == eSoundFX.FX_NO_SOUND)
			return;


    	// A missing key reads as 0, so sound stays off until the preference is written as a
    	// positive value.
    	if (PlayerPrefs.GetInt("SoundOn") > 0)
    	{
	        if ((int)sfx >= pfbSounds.Length)
			{
	        	Dbug.log("Sound index {0} out of range", sfx);
	        	return;
	        }
	        
	        if (pfbSounds[(int)sfx].pfbSound == null)
			{
	        	Dbug.log("Null sound prefab {0}", sfx);
	        	return;
	        }
	        
	        // Spawned with identity rotation at the given position.
	        GameObject obj = Instantiate(pfbSounds[(int)sfx].pfbSound, spawnPosition, Quaternion.identity) as GameObject;
			if (obj == null)
				Dbug.log("Failed to instantiate sound {0}", sfx);
		}
	}

	public void Reset()
	{}
}
