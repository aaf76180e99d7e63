/// <summary>
/// Editor contract adding cylinder target initialization and separate top and bottom aspect ratios.
/// </summary>
public interface IEditorCylinderTargetBehaviour : IEditorDataSetTrackableBehaviour, IEditorTrackableBehaviour
{
	void InitializeCylinderTarget(CylinderTarget cylinderTarget);

	void SetAspectRatio(float topRatio, float bottomRatio);
}
