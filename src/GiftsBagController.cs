/*
 * Drives a gift bag icon that opens once the given star count reaches its threshold. Init sets the
 * threshold to STARS_PER_BAG times GiftsBagIndex, and SetCurrentStars decides whether the bag is
 * open. RefreshGraphics and RefteshStars then update the animation, the star counter and the
 * tooltip text. While the bag is closed, a tooltip button shows a star summary; Update hides it on
 * the next mouse press and re-enables the button.
 */
using UnityEngine;

public class GiftsBagController : MonoBehaviour 
{
	public int GiftsBagIndex = 1;
	public tk2dSpriteAnimator BagAnimator;
	public tk2dUIItem ToolTipButton;
    public GameObject ToolTipObject;
	public GameObject StarsGroup;
	public TextMeshController StarsLabel;
    public TextMeshController StarsAmountLabel;
	private int _currentStars;
	/// <summary>
	/// Init replaces this value: with a STARS_PER_BAG of 15 and bag index 2, the threshold is 30.
	/// </summary>
	private int _starsAmount = 20;
	private bool _opened;
	private bool _resetToolTip;
	private int _seasonIndex;
	
	public void Init()
	{
		SetAmountStars(Constants.STARS_PER_BAG * GiftsBagIndex);		
	}

    /// <summary>
    /// Any mouse press while the tooltip is shown closes it. The button, disabled while the tooltip
    /// was open, is re-enabled on a later frame once the tooltip is inactive.
    /// </summary>
    private void Update()
    {
        if (ToolTipObject.gameObject.activeSelf)
        {
			if (Input.GetMouseButtonDown(0))
			{
	            ToolTipObject.gameObject.SetActive(false);
	            _resetToolTip = true;
			}
        }
        else
        {
            if (_resetToolTip && !ToolTipButton.enabled)
            {
				_resetToolTip = false;
				ToolTipButton.enabled = true;
            }
        }
    }

    protected void OnEnable()
    {
        if (ToolTipButton != null)
        {
            ToolTipButton.OnClickUIItem += ToolTipButton_OnClickUIItem;
        }
    }

    protected void OnDisable()
    {
        if (ToolTipButton != null)
        {
            ToolTipButton.OnClickUIItem -= ToolTipButton_OnClickUIItem;
        }
    }

    private void ToolTipButton_OnClickUIItem(tk2dUIItem obj)
    {
        if (ToolTipObject != null)
        {
            if (!ToolTipObject.gameObject.activeSelf)
            {
                ToolTipObject.gameObject.SetActive(true);
                ToolTipButton.enabled = false;

                RefteshStars();
            }
            else
            {
                ToolTipObject.gameObject.SetActive(false);
                ToolTipButton.enabled = true;
            }
        }
    }

	public void SetAmountStars(int stars)
	{
		_starsAmount = stars;
		RefteshStars();
	}
	
	public void SetCurrentStars(int seasonIndex, int stars)
	{
		_seasonIndex = seasonIndex;
		_currentStars = stars;
		// _opened is recomputed only here, so set the threshold first; 30 stars against a
		// threshold of 30 opens the bag.
		SetOpened(_currentStars >= _starsAmount);
		RefteshStars();
	}
	
	public void SetOpened(bool opened)
	{
		_opened = opened;
		if (_opened)
		{
            // An opened bag disables its tooltip button.
            if (ToolTipButton != null && ToolTipButton.enabled)
            {
                ToolTipButton.enabled = false;
            }
		}
		else
		{
            if (ToolTipButton != null && !ToolTipButton.enabled)
            {
                ToolTipButton.enabled = true;
            }
		}
		RefreshGraphics();	
	}

	public void RefreshGraphics()
	{
		if (_opened)
		{
			BagAnimator.Play("BagOpened");
		}
		else
		{
			BagAnimator.Play("BagIdle");
		}
		RefteshStars();
	}
	
	public void RefteshStars()
	{
		if (StarsGroup != null)
		{
			// The star group is hidden once the bag is open.
			StarsGroup.gameObject.SetActive(!_opened);
		}
		if (StarsLabel != null)
		{
			// Shows progress as current/threshold, for example "12/30".
			StarsLabel.Text = _currentStars.ToString() + "/" + _starsAmount.ToString();
			StarsLabel.Commit();
		}
        if (StarsAmountLabel != null)
        {
            GUILocalizedText localizedText = StarsAmountLabel.GetComponent<GUILocalizedText>();
            if (localizedText != null)
            {
                StarsAmountLabel.Text = string.Format(LangManager.GetText(localizedText.Element), _starsAmount.ToString());
            }
            else
            {
                StarsAmountLabel.Text = _starsAmount.ToString();
            }
            StarsAmountLabel.Commit();
        }
	}
}
