/// <summary>
/// The "GameInfo_RaceMode" pref: 0 practice, 1 a normal race, 2 a speed run (GameManager).
/// </summary>
public enum ePlayMode
{
	EPM_ARCADE = 1
};
