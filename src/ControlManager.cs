using UnityEngine;

/// <summary>
/// Control settings. The "ControlMode" pref holds one of these values: 0 is the thumbstick, 3 is
/// tilt (ControlSystemPopupManager, PopupOptions and GamePlayer read it so).
/// </summary>
public class ControlManager
{
	public enum eTiltControlType
	{
		ETCT_STEER_NORMAL = 3
	};
}
