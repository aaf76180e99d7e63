/// <summary>
/// Six trackable kinds; UNKNOWN_TYPE is 0 and therefore the default value.
/// </summary>
public enum TrackableType
{
	UNKNOWN_TYPE,
	IMAGE_TARGET,
	MULTI_TARGET,
	CYLINDER_TARGET,
	MARKER,
	WORD
}
