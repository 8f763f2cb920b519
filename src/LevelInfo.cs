using UnityEngine;

public enum eGameSKU{
	FREEMIUM,
	PREMIUM
};

public enum eGamePlatform{
	PC,
	MAC,
	IOS,
	ANDROID	
};

public enum eGameIAPSystem{
	// None will be used on demo build of PC
	NONE,
	// Game can be sold on Apple store, but vendor could be other than apple
	// Notice game IAP system is apple and game platform ANDROID or PC etc isn't difference
	APPLE,
	GOOGLEWALLET
};

public enum eGameVendor{
	APPLE,
	GOOGLE,
	AMAZON,
	BARNESNOBLE
};

// To store all persistent leve informations
public class levelinfo
{
	private static levelinfo m_Instance;
	public static levelinfo instance
	{
		get{
			if (m_Instance == null)
			{
				m_Instance = new levelinfo();
				m_Instance.Init();
			}
			
			return m_Instance;
		}
	}

	public eGameSKU				GameSKU;
	public eGamePlatform 		GamePlatform = eGamePlatform.IOS;
	public eGameIAPSystem 		GameIAPSystem = eGameIAPSystem.APPLE;
	public eGameVendor 			GameVendor = eGameVendor.GOOGLE;
	
	/// <summary>
	/// One entry per level: 1 means completed, -1 means locked.
	/// </summary>
	public int[]				LevelInfo_Complete;	
	
	public int 					MaxLevels = 10;
	
	// initialization function.  can be externally called to force initialize
	public void Init()
	{
		Load();
	}
	
	/// <summary>
	/// Calling this through instance is enough to trigger the lazy load.
	/// </summary>
	public void Touch()
	{
		// intentionally empty.  this is here just to go through the code paths
	}
	
	public void ResetLevelInfo()
	{
        // Resetting levels also zeroes the purchased pack count.
        PlayerPrefs.SetInt("GameInfo_NumLevelPacksPurchased", 0);
		for(int i = 0; i < MaxLevels; i++)
		{
			LevelInfo_Complete[i] = -1;
		}		
		Save();
	}
	
	public void MarkLevelCompleted(int Index)
	{
		// Changes memory only. The value persists at the next Save.
		if(LevelInfo_Complete[Index] != 1)
		{
			LevelInfo_Complete[Index] = 1;
			// Since it is the 1st time it get compelted
			// Don't need save data here, it will be saved when go back to LevelSelect Screen
		}
	}
	
	public bool IsLevelCompleted(int Index)
	{
		// Any value other than 1 counts as not completed. Index must be within 0 to MaxLevels-1.
		if(LevelInfo_Complete[Index] == 1)
		{
			return true;
		}
		return false;
	}
	
	public void ResetNumLevelPacksPurchased()
	{
        PlayerPrefs.SetInt("GameInfo_NumLevelPacksPurchased", 0);
	}

	public int GetNumLevelPacksPurchased ()
	{
        if (!PlayerPrefs.HasKey("GameInfo_NumLevelPacksPurchased"))
            return 0;
        int numPack = PlayerPrefs.GetInt("GameInfo_NumLevelPacksPurchased");
        return numPack;
	}
	
	// Save/Load Current Level info.
	public void Save()
	{
		PlayerPrefsX.SetIntArray("LevelInfo_Complete", LevelInfo_Complete);
	}
	
	public void Load (bool bSaveOnCompletion = true)
	{
        if (!PlayerPrefs.HasKey("GameInfo_NumLevelPacksPurchased"))
        {
            PlayerPrefs.SetInt("GameInfo_NumLevelPacksPurchased", 0);
        }

		// Lenght of LevelList.Count maybe greater than or less then PlayerPrefsX.GetIntArray,
		// so We need to init properly, for now, initialize all -1(locked) and then recover saved values.
		LevelInfo_Complete = PlayerPrefsX.GetIntArray("LevelInfo_Complete", -1, MaxLevels);
		
		// in case the size of the array is different so there are missing values
		if (LevelInfo_Complete.Length != MaxLevels)
		{
			int[] arrayTemp = new int[MaxLevels];
			for(int i=0; i<MaxLevels; i++)
			{
				arrayTemp[i] = i < LevelInfo_Complete.Length ? LevelInfo_Complete[i] : -1;
			}
			PlayerPrefsX.SetIntArray("LevelInfo_Complete", arrayTemp);
			LevelInfo_Complete = PlayerPrefsX.GetIntArray("LevelInfo_Complete", 0, MaxLevels);
		}
		
		// Load(false) reads without writing back.
		if (bSaveOnCompletion)				// save current info to files (if requested)
		{
			Save();
		}
	}
}
