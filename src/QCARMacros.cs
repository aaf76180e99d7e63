/// <summary>
/// Holds one string constant naming the native platform library.
/// </summary>
internal struct QCARMacros
{
	public const string PLATFORM_DLL = "QCARWrapper";
}
