/// <summary>
/// Two callbacks: one after initialization, one when trackables are updated.
/// </summary>
public interface ITrackerEventHandler
{
	void OnInitialized();

	void OnTrackablesUpdated();
}
