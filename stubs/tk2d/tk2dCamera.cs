// Stand-in for 2D Toolkit's camera and camera anchor: plain, they keep their values and draw nothing.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    /// The visible area in screen units: a fixed 720 x 1280 portrait phone screen.
    public Rect ScreenExtents { get { return new Rect(0, 0, 720, 1280); } }
}

public class tk2dCameraAnchor : MonoBehaviour
{
    public Camera AnchorCamera { get; set; }
}
