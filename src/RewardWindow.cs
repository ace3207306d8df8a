/*
 * Shows a reward icon and text for a reward type and count, then closes itself after a delay or on
 * a tap. RewardWindowBonusLocalization entries, set in the inspector, map each type to a sprite
 * and a name text. Init uses the first entry whose type matches.
 */
using UnityEngine;
using System;

[Serializable]
public class RewardWindowBonusLocalization
{
    public RewardTypes Type;
    public LangElement LangElement;
    public string SpriteName;
}

public class RewardWindow : BaseWindow
{
	#region Public fields


	public tk2dUIItem OkButton;
    public tk2dSprite RewardIcon;
    public TextMeshController RewardText;

    public RewardWindowBonusLocalization[] BonusLocalization;


	#endregion

	#region Window callbacks

    public void Init(RewardTypes type, int count)
    {
        RewardWindowBonusLocalization bonusLoc = null;
        for (int i = 0; i < BonusLocalization.Length; i++)
        {
            if (BonusLocalization[i].Type == type)
            {
                bonusLoc = BonusLocalization[i];
                break;
            }
        }
        // With no entry for the type, the icon and text keep whatever the prefab holds.
        if (bonusLoc == null)
        {
            return;
        }
        if (RewardIcon != null)
        {
            RewardIcon.SetSprite(bonusLoc.SpriteName);
        }
        if (RewardText != null)
        {
            GUILocalizedText localizedText = RewardText.gameObject.GetComponent<GUILocalizedText>();
            if (localizedText != null)
            {
                // The template gets the reward name as {0} and the count as {1}.
                RewardText.Text = string.Format(LangManager.GetText(localizedText.Element), 
                    LangManager.GetText(bonusLoc.LangElement), 
                    count);
            }
            else
            {
                // Without a template, only the number is shown, and only for counts above 1; a
                // count of 1 hides the text.
                if (count > 1)
                {
                    RewardText.gameObject.SetActive(true);
                    RewardText.Text = count.ToString();
                } 
                else
                {
                    RewardText.gameObject.SetActive(false);
                }
            }
            RewardText.Commit();
        }        
	}
		
	public void Start()
	{

	}

    private float _showTime = 0f;
	
	void Update()
	{
        // Time counts from the window's first frame. Either reaching the delay or a left mouse
        // press anywhere closes the window, so the OK button is not needed to dismiss it.
        _showTime += Time.deltaTime;
        if (_showTime >= Constants.REWARD_WINDOW_TIME_DELAY || Input.GetMouseButtonDown(0))
        {
            OnWindowClose();
        }
	}

	protected override void OnEnable()
	{
		base.OnEnable ();

        if (OkButton != null) 
		    OkButton.OnClickUIItem += OnClickOkButton;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable ();

        if (OkButton != null)
		    OkButton.OnClickUIItem -= OnClickOkButton;
	}
	#endregion
	
	#region Rewards buttons callbacks
	
    private void OnClickOkButton(tk2dUIItem sender)
    {
        Close(); 
    }

    #endregion
}
