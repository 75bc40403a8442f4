/// <summary>
/// Help popup that explains the parts of a monster card. It is a plain CommonPopup: its prefab
/// holds the text, and Show / Hide come from CommonPopup.
/// </summary>
public class PopupCardInfo : CommonPopup
{
}
