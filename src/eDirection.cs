/// <summary>
/// The "GameInfo_TrackDirection" pref: 0 forward, 1 reversed.
/// </summary>
public enum eDirection
{
	ED_CLOCKWISE = 0
};
