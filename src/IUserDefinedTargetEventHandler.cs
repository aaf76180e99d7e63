/// <summary>
/// Callbacks for initialization, frame quality changes and each new trackable source.
/// </summary>
public interface IUserDefinedTargetEventHandler
{
	void OnInitialized();

	void OnFrameQualityChanged(ImageTargetBuilder.FrameQuality frameQuality);

	void OnNewTrackableSource(TrackableSource trackableSource);
}
