/// <summary>
/// Adds only a multi target initializer to the data set trackable contract.
/// </summary>
public interface IEditorMultiTargetBehaviour : IEditorDataSetTrackableBehaviour, IEditorTrackableBehaviour
{
	void InitializeMultiTarget(MultiTarget multiTarget);
}
