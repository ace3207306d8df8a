/*
 * Base for popup windows that wires the optional close button and handles closing. Closing
 * notifies the WindowsController set through SetController, raises OnWindowClosed and destroys the
 * window's GameObject. An override of OnEnable or OnDisable that skips the base version leaves the
 * close button unwired.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class BaseWindow : MonoBehaviour 
{
    public tk2dUIItem CloseButton;

    private WindowType _windowType;
    

    public event Action OnWindowClosed;

    protected WindowsController _windowsController;

    #region MonoBehaviour
    protected virtual void OnEnable()
    {
        if (CloseButton != null)
        {
            CloseButton.OnClickUIItem += OnCloseButtonClick;
        }
    }

    protected virtual void OnDisable()
    {
        if (CloseButton != null)
        {
            CloseButton.OnClickUIItem -= OnCloseButtonClick;
        }
    }

  
    #endregion

    protected virtual void OnCloseButtonClick(tk2dUIItem obj)
    {
        OnWindowClose();
     
    }

  
    public void SetController (WindowsController wc, WindowType windowType)
	{
		_windowsController = wc;
	    _windowType = windowType;
	}

    public void Close()
    {
        OnWindowClose();
    }

    protected void OnWindowClose()
    {
       
        // The controller is told first, then the listeners. Destroy takes effect at the end of the
        // frame, so code after this call still runs on the window.
        if (_windowsController != null)
        {
            _windowsController.OnWindowClose(this);
        }

        if (OnWindowClosed != null)
        {
            OnWindowClosed();
        }
        
        DestroyWindow();
    }


    public void DestroyWindow()
    {
        Destroy(gameObject);
    }

    #region Animation handle

    /// <summary>
    /// These forward to the virtual hooks, which do nothing here.
    /// </summary>
    protected void OnWindowShowedAnimation()
    {
        OnWindowShowed();
    }

    protected void OnWindowHideAnimation()
    {
        OnWindowHide();
    }

    public virtual void OnWindowShowed()
    {
        
    }

    public virtual void OnWindowHide()
    {
        
    }

    #endregion

    public WindowType GetWindowType()
    {
        return _windowType;
    }

    
}
