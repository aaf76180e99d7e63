/// <summary>
/// Exposes a data set's name and path, with a path setter returning bool.
/// </summary>
public interface IEditorDataSetTrackableBehaviour : IEditorTrackableBehaviour
{
	string DataSetName
	{
		get;
	}

	string DataSetPath
	{
		get;
	}

	bool SetDataSetPath(string dataSetPath);
}
