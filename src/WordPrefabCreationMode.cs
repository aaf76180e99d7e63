/// <summary>
/// Two word prefab modes: NONE, which is 0 and the default, or DUPLICATE.
/// </summary>
public enum WordPrefabCreationMode
{
	NONE,
	DUPLICATE
}
