/// <summary>
/// Trackable that exposes an integer marker ID and a single float size.
/// </summary>
public interface Marker : Trackable
{
	float GetSize();

	int MarkerID
	{
		get;
	}
}
