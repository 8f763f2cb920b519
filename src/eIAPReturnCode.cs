/// <summary>
/// How a purchase or restore ended.
/// </summary>
public enum eIAPReturnCode
{
	SUCCESS,
	CANCELLED,
	NO_CONNECTION,
	FAILED
};
