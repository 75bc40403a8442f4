/// <summary>
/// Help popup that explains the stat and skill icons. It is a plain CommonPopup: its prefab holds
/// the text, and Show / Hide come from CommonPopup.
/// </summary>
public class PopupIconInfo : CommonPopup
{
}
