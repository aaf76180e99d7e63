/// <summary>
/// Word filtering choice: no filter, a black list or a white list.
/// </summary>
public enum WordFilterMode
{
	NONE,
	BLACK_LIST,
	WHITE_LIST
}
