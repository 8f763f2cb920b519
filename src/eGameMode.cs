/// <summary>
/// The game modes in list order: the value is the star-key suffix of
/// "GameInfo_StarCount_{level}_{mode}" and each name a text key after "GAME_MODE_".
/// </summary>
public enum eGameMode
{
	TIME_TRIAL_FWD,
	TIME_TRIAL_BWD,
	RACE_FWD,
	RACE_BWD,
	NULL
};
