/// <summary>
/// Callbacks on initialization, word detection (given a WordResult) and word loss (given a Word).
/// </summary>
public interface ITextRecoEventHandler
{
	void OnInitialized();

	void OnWordDetected(WordResult word);

	void OnWordLost(Word word);
}
