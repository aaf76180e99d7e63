/// <summary>
/// Press and release callbacks, each given the virtual button behaviour involved.
/// </summary>
public interface IVirtualButtonEventHandler
{
	void OnButtonPressed(VirtualButtonBehaviour vb);

	void OnButtonReleased(VirtualButtonBehaviour vb);
}
