using UnityEngine;

/// <summary>
/// Class containing all level related data
/// </summary>
public class LevelData : MonoBehaviour
{
	//
	// Variables assigned through Unity inspector
	public eLevelName levelEnum;


	//
	// Internal variables - Do not assign through Unity inspector
	public eAchievement[] achievements;


	/// <summary>
	/// Method returns an array of achievement names for the jewel index passed in.
	/// </summary>
	/// <param name="jewelIndex">Index between 0 - 4</param>
	/// <returns>Array of achievement names</returns>
	public string[] GetJewelAchievementNames( int jewelIndex )
	{
		// achievements is flat, with three entries per jewel. Jewel 2 reads indexes 6-8, so jewels
		// 0-4 need at least 15 entries.
		int jewel = jewelIndex;
		Mathf.Clamp( jewel, 0, 5 );
		jewel *= 3;
		
		string[] achievementNames = new string[ 3 ];
		for( int i = 0; i < 3; i++ )
		{
			// The enum name is the text key. Descriptions use the same key with "_DESC" appended.
			achievementNames[ i ] = TextManager.GetText( achievements[ jewel + i ].ToString() );
		}

		return achievementNames;
	}

	/// <summary>
	/// Method returns an array of achievement descriptions for the jewel index passed in.
	/// </summary>
	/// <param name="jewelIndex">Index between 0 - 4</param>
	/// <returns>Array of achivement descriptions</returns>
	public string[] GetJewelAchievementDescriptions( int jewelIndex )
	{
		int jewel = jewelIndex;
		Mathf.Clamp( jewel, 0, 5 );
		jewel *= 3;

		string[] achievementDescriptions = new string[ 3 ];
		string achDesc = string.Empty;

		for( int i = 0; i < 3; i++ )
		{
			achDesc = achievements[ jewel + i ].ToString() + "_DESC";
			achievementDescriptions[ i ] = TextManager.GetText( achDesc );
		}

		return achievementDescriptions;
	}

	/// <summary>
	/// Method gets the complete & to be viewed flags of the jewel in question.
	/// </summary>
	/// <param name="jewelIndex">Index between 0 - 4</param>
	/// <param name="isJewelComplete">(Out) True when all 3 achievements of the jewel are complete</param>
	/// <param name="isJewelToBeViewed">(Out) True when a complete achievement of the jewel has not been viewed yet</param>
	public void GetJewelStatus( int jewelIndex, out bool isJewelComplete, out bool isJewelToBeViewed )
	{
		int jewel = jewelIndex;
		Mathf.Clamp( jewel, 0, 5 );
		jewel *= 3;
		int numAchievementsComplete = 0;

		isJewelComplete = false;
		isJewelToBeViewed = false;

		for( int i = 0; i < 3; i++ )
		{
			// Pref values are 0 for not earned, 1 for earned but not viewed, and above 1 for
			// earned and viewed. Both earned states count toward completion.
			if ( PlayerPrefs.GetInt( achievements[ jewel + i ].ToString() ) > 1 )
			{
				numAchievementsComplete++;
			}
			else if ( PlayerPrefs.GetInt( achievements[ jewel + i ].ToString() ) > 0 )
			{
				isJewelToBeViewed = true;
				numAchievementsComplete++;
			}
		}

		// A jewel is complete only when all three of its achievements are earned.
		if ( numAchievementsComplete >= 3 )
		{
			isJewelComplete = true;
		}
	}
}
