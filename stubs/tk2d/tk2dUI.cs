// Stand-in for 2D Toolkit's UI: buttons (tk2dUIItem), toggles, scroll areas and the UI sound player.
// Plain: no touch input exists, so the stand-in-only tk2dUIItem.Click() raises the click that a touch
// would (tests and the host call it). Only the members the game calls.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action<tk2dUIItem> OnClickUIItem;

    /// Stand-in only: a touch on this button (none reaches a disabled or hidden one).
    public void Click()
    {
        if (enabled && gameObject.activeInHierarchy && OnClickUIItem != null)
            OnClickUIItem(this);
    }
}

public class tk2dUIToggleButton : MonoBehaviour
{
    [SerializeField] private bool isOn;

    public bool IsOn { get { return isOn; } set { isOn = value; } }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    [SerializeField] private float contentLength;

    public float ContentLength { get { return contentLength; } set { contentLength = value; } }
}

public class tk2dUIAudioManager : MonoBehaviour
{
    private static tk2dUIAudioManager _instance;

    /// The one manager, made on first use as in 2D Toolkit.
    public static tk2dUIAudioManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameObject("tk2dUIAudioManager").AddComponent<tk2dUIAudioManager>();
            return _instance;
        }
    }

    public void Play(AudioClip clip) { }
}
