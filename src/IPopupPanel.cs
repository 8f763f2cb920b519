/// <summary>
/// A panel that opens a popup and hears which of its buttons closed it.
/// </summary>
public interface IPopupPanel
{
	void OnPopupOkEvent();
	void OnPopupNoEvent();
	void OnPopupCancelEvent();
}
