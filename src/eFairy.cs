/// <summary>
/// The fairies in list order: the value is "GameInfo_Fairy" and the human car prefab's index, each
/// name an inventory id and a text key after "FAIRY_". BLOOM is always unlocked.
/// </summary>
public enum eFairy
{
	BLOOM,
	STELLA,
	FLORA,
	AISHA,
	MUSA,
	TECNA,
	NULL
};
