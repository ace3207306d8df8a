/*
 * Runs one checkpoint button on the level map: its number text, star row, sprite and outline
 * colour, and whether it can be tapped. Start shows either the level number or, for bonus buttons,
 * the conch count, then draws the button. Map code then calls SetLevelActive with the player's
 * progress, or SetBonusLevelActive with a conch total, which sets the active and current flags
 * that RefreshGraphics reads.
 */
using UnityEngine;

public class PlayButtonController : MonoBehaviour
{
	public TextMeshController LevelNumberTextMesh;

	public tk2dSprite MainSprite;

	public tk2dSpriteAnimator CurrentCheckpointAnimator;

	public bool IsBonus;

	public int LevelNumber;

	public int SeasonNumber;

	private bool _isActiveButton;

	private bool _isCurrentButton;

	public tk2dSprite[] Stars;

	public GameObject StarBackground;

	private int _currentLevelIndex;

	/// <summary>
	/// Filled in Start; RefreshGraphics uses them for the text outline, so graphics drawn before
	/// Start has run get default colours.
	/// </summary>
	protected Color OutlineTextColorCurrent;

	protected Color OutlineTextColorEnabled;

	protected Color OutlineTextColorDisabled;

	protected Color OutlineTextColorKey;

	private void Start()
	{
		OutlineTextColorCurrent = new Color(0.812f, 0.545f, 0.024f);
		OutlineTextColorEnabled = new Color(0.565f, 0f, 0f);
		OutlineTextColorDisabled = new Color(0.179f, 0.29f, 0.479f);
		OutlineTextColorKey = new Color(0.549f, 0.224f, 0.784f);
		if (!IsBonus)
		{
			SetLevelNumber(SeasonNumber, LevelNumber);
		}
		else
		{
			SetBonusLevelNumber(SeasonNumber, LevelNumber);
		}
		RefreshGraphics();
	}

	/// <summary>
	/// Stars come from the saved result for this season and level.
	/// </summary>
	public void SetLevelNumber(int seasonNumber, int levelNumber)
	{
		LevelNumber = levelNumber;
		SeasonNumber = seasonNumber;
		RefreshStars(UserDataHolder.GetStarsForLevel(seasonNumber, LevelNumber));
		RefreshText();
	}

	private void RefreshText()
	{
		// Display numbers are one-based and run on across seasons: season 2, level 0 shows 2 ×
		// MAX_LEVEL_IN_SEASON + 1.
		LevelNumberTextMesh.Text = (LevelNumber + 1 + SeasonNumber * Constants.MAX_LEVEL_IN_SEASON).ToString();
		LevelNumberTextMesh.Commit();
	}

	public void SetBonusLevelNumber(int seasonNumber, int levelNumber)
	{
		LevelNumber = levelNumber;
		SeasonNumber = seasonNumber;
		// Bonus buttons show the conch count read for this level instead of a level number.
		LevelNumberTextMesh.Text = UserDataHolder.GetConchesForBonusLevel(levelNumber).ToString();
		LevelNumberTextMesh.Commit();
	}

	/// <summary>
	/// Takes the player's current season and level. The button is active when that progress is at
	/// or past it, and current only on an exact match. For example, with progress season 1 level 3,
	/// a button at season 0 level 10 is active but not current, and one at season 1 level 5 is
	/// inactive. Disabling the collider makes inactive buttons untappable.
	/// </summary>
	public bool SetLevelActive(int seasonIndex, int levelIndex)
	{
		_currentLevelIndex = levelIndex;
		_isActiveButton = false;
		_isCurrentButton = false;
		if (seasonIndex > SeasonNumber)
		{
			_isActiveButton = true;
		}
		else if (seasonIndex == SeasonNumber)
		{
			if (levelIndex > LevelNumber)
			{
				_isActiveButton = true;
			}
			else if (levelIndex == LevelNumber)
			{
				_isActiveButton = true;
				_isCurrentButton = true;
			}
		}
		if (base.collider != null)
		{
			base.collider.enabled = _isActiveButton;
		}
		RefreshGraphics();
		StarBackground.SetActive(_isActiveButton);
		return _isActiveButton;
	}

	public void SetBonusLevelActive(int conches)
	{
		_isActiveButton = GetBonusLevelOpenedState(conches);
		RefreshGraphics();
	}

	public int GetLevelNumber()
	{
		return LevelNumber;
	}

	public int GetSeasonNumber()
	{
		return SeasonNumber;
	}

	/// <summary>
	/// Zero-based index across seasons, without the +1 used in the shown text.
	/// </summary>
	public int GetLevelNumeration()
	{
		return SeasonNumber * Constants.MAX_LEVEL_IN_SEASON + LevelNumber;
	}

	/// <summary>
	/// Bonus level n opens at (n + 1) × CONCHES_TO_BOUNS conches, so level 0 needs one step and
	/// level 2 needs three.
	/// </summary>
	public bool GetBonusLevelOpenedState(int conches)
	{
		if ((LevelNumber + 1) * Constants.CONCHES_TO_BOUNS <= conches)
		{
			return true;
		}
		return false;
	}

	public bool GetActiveState()
	{
		return _isActiveButton;
	}

	private void RefreshGraphics()
	{
		if (!IsBonus)
		{
			if (_isActiveButton)
			{
				// The key sprite takes precedence over the current-checkpoint look for level
				// indexes at or past the season size.
				if (LevelNumber >= Constants.MAX_LEVEL_IN_SEASON)
				{
					MainSprite.SetSprite("checkPointKey");
					if (LevelNumberTextMesh != null)
					{
						LevelNumberTextMesh.EffectColor = OutlineTextColorKey;
						LevelNumberTextMesh.RefreshEffectColor();
					}
					if (CurrentCheckpointAnimator != null)
					{
						CurrentCheckpointAnimator.gameObject.SetActive(true);
						CurrentCheckpointAnimator.Play();
					}
				}
				else if (_isCurrentButton)
				{
					MainSprite.SetSprite("checkPointCurrent");
					if (LevelNumberTextMesh != null)
					{
						LevelNumberTextMesh.EffectColor = OutlineTextColorCurrent;
						LevelNumberTextMesh.RefreshEffectColor();
					}
					if (CurrentCheckpointAnimator != null)
					{
						CurrentCheckpointAnimator.gameObject.SetActive(true);
						CurrentCheckpointAnimator.Play();
					}
				}
				else
				{
					MainSprite.SetSprite("Checkpoint_back_activated");
					if (LevelNumberTextMesh != null)
					{
						LevelNumberTextMesh.EffectColor = OutlineTextColorEnabled;
						LevelNumberTextMesh.RefreshEffectColor();
					}
					if (CurrentCheckpointAnimator != null)
					{
						CurrentCheckpointAnimator.gameObject.SetActive(false);
					}
				}
			}
			else
			{
				MainSprite.SetSprite("Checkpoint_back_disabled");
				if (LevelNumberTextMesh != null)
				{
					LevelNumberTextMesh.EffectColor = OutlineTextColorDisabled;
					LevelNumberTextMesh.RefreshEffectColor();
				}
				if (CurrentCheckpointAnimator != null)
				{
					CurrentCheckpointAnimator.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			// Bonus buttons always use the same sprite, whatever their open state.
			MainSprite.SetSprite("cap_bonus");
		}
	}

	/// <summary>
	/// Lights the first `stars` entries and dims the rest; with three stars and a value of 2,
	/// indexes 0 and 1 are lit. Bonus buttons are left untouched.
	/// </summary>
	public void RefreshStars(int stars)
	{
		if (!IsBonus)
		{
			for (int i = 0; i < Stars.Length; i++)
			{
				if (i < stars)
				{
					Stars[i].SetSprite("Checkpoint_star");
				}
				else
				{
					Stars[i].SetSprite("Checkpoint_star_disabled");
				}
			}
		}
	}

	private void Update()
	{
	}
}
