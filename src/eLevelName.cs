/// <summary>
/// The levels in track order: the value is the track index ("Track" + (value + 1)), and each name
/// is a text key after "LEVEL_" and, for the paid levels, an inventory id.
/// </summary>
public enum eLevelName
{
	INFINITE_OCEAN,
	SHARK_EYE_MOUNTAIN,
	PILLAR_OF_CONTROL,
	PILLAR_OF_BALANCE,
	TRACK_05,
	NULL
};
