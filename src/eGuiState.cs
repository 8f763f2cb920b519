/// <summary>
/// The menu's state: in HELP the menu buttons do nothing (PopupManager.OnHelpEvent switches).
/// </summary>
public enum eGuiState
{
	NORMAL,
	HELP
};
