/// <summary>
/// Single callback receiving both the previous and the new trackable status.
/// </summary>
public interface ITrackableEventHandler
{
	void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
}
