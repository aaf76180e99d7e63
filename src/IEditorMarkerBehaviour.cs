/// <summary>
/// Adds a marker ID, its bool-returning setter, and marker initialization.
/// </summary>
public interface IEditorMarkerBehaviour : IEditorTrackableBehaviour
{
	int MarkerID
	{
		get;
	}

	bool SetMarkerID(int markerID);

	void InitializeMarker(Marker marker);
}
