/// <summary>
/// The busy popup (prefab "LoadingPopup") shown while an API call runs. Everything it does,
/// ShowProgress included, comes from CommonPopup.
/// </summary>
public class LoadingPopup : CommonPopup
{
}
