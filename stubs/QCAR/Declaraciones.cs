// Stand-in for the AR camera SDK (QCAR API): declarations of the SDK types that the interface
// files in src/ name. Nothing in the project uses them.
public interface VirtualButton { }
public interface MultiTarget : Trackable { }
public interface CylinderTarget : Trackable { }
public interface IEditorTrackableBehaviour { }
public struct RectangleData { public float leftTopX, leftTopY, rightBottomX, rightBottomY; }
public class TrackableSource { }
public class WordResult { }
public class VirtualButtonBehaviour : UnityEngine.MonoBehaviour { }
public class ImageTargetBuilder { public enum FrameQuality { FRAME_QUALITY_NONE, FRAME_QUALITY_LOW, FRAME_QUALITY_MEDIUM, FRAME_QUALITY_HIGH } }
public class TrackableBehaviour : UnityEngine.MonoBehaviour { public enum Status { UNKNOWN, UNDEFINED, NOT_FOUND, DETECTED, TRACKED } }
