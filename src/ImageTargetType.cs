/// <summary>
/// Three image target kinds, valued 0 to 2: predefined, user defined, cloud recognition.
/// </summary>
public enum ImageTargetType
{
	PREDEFINED,
	USER_DEFINED,
	CLOUD_RECO
}
