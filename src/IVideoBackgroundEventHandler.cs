/// <summary>
/// One parameterless callback signalling that the video background configuration changed.
/// </summary>
public interface IVideoBackgroundEventHandler
{
	void OnVideoBackgroundConfigChanged();
}
