/*
 * An overlay that shows or hides itself through ChangeState and refreshes its localized texts when
 * shown. Pressing its button raises OnButtonPressed and then hides the overlay.
 */
using System;
using UnityEngine;

public class ComingSoonControlls : MonoBehaviour
{
    [SerializeField]
    private GUILocalizedText[] _localizedTexts;

    [SerializeField]
    private tk2dUIItem _mainButton;

    public event Action OnButtonPressed;

    public void ChangeState(bool isEnabled)
    {
        gameObject.SetActive(isEnabled);
        if (isEnabled)
        {
            foreach (var localizedText in _localizedTexts)
            {
                localizedText.UpdateText(null);
            }
        }
    }

    private void OnEnable()
    {
        _mainButton.OnClickUIItem += OnMainButtonPressed;
    }

    private void OnDisable()
    {
        _mainButton.OnClickUIItem -= OnMainButtonPressed;
    }
	
	private void OnMainButtonPressed(tk2dUIItem obj)
	{
        if (OnButtonPressed != null)
	    {
	        OnButtonPressed.Invoke();
	    }
	    // Hiding deactivates the GameObject, which runs OnDisable and unhooks the button handler.
	    ChangeState(false);
	}
}
