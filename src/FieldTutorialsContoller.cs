/*
 * Picks which field tutorial applies to the current season, level and level type, starts it, and
 * forwards game events to it. Init builds the table of tutorial levels, selects a tutorial, shows
 * its first step and sends hint cells to the field controller. Later event reports advance or hide
 * steps until a step ends the tutorial or opens a window; either outcome marks the tutorial
 * complete and ends bonus tutorial mode. The bonus queries read the same table, so Init must run
 * before them.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TutorialInitResult
{
	public List<ItemCoords> Coords;
	public bool Exist;
}

public class FieldTutorialsContoller : MonoBehaviour 
{
	public Transform TutorialMasksParent;
	public GameObject YourselfGroup;
	public TextMeshController YourselfText;
	public GameObject[] BonusSelectMask;
	public TextMeshController[] BonusSelectText;
	public BonusesController BonusesController;

	[SerializeField]
	FieldController _fc;
	private FieldTutorialType _currentTutorial;
	private int _season;
	private int _level;
	private LevelType _levelType;
	/// <summary>
	/// Starts true, so every event report is ignored unless Init finds a tutorial.
	/// </summary>
	private bool _isTutorialComplete = true;
	/// <summary>
	/// Indexed by casting FieldTutorialType to int, so the array order must match the enum values.
	/// </summary>
	public FieldTutorial[] Tutorials;
	private TutorialLevelData[] _fieldTutorialData;
	private int _bonusTutorialType = -1;

	public TutorialInitResult Init(float fieldScale, float dX, float dY) {
		this._season = AppController.GetInstance().currentSeason;
		this._level = AppController.GetInstance().currentLevel;
		this._levelType = AppController.GetInstance().currentLevelVersion;
		this._currentTutorial = FieldTutorialType.None;
		var result = new TutorialInitResult ();
		this._fieldTutorialData = new[]{
			new TutorialLevelData(1, FieldTutorialType.ThreeInLine),
			new TutorialLevelData(2, FieldTutorialType.Combos),
			new TutorialLevelData(3, FieldTutorialType.Bonuses),
			new TutorialLevelData(6, FieldTutorialType.ColorTilesTask),
			new TutorialLevelData(15, FieldTutorialType.Bird),
			new TutorialLevelData(31, FieldTutorialType.Down),
			new TutorialLevelData(61, FieldTutorialType.Elf),
			new TutorialLevelData(2, LevelType.PayWall, FieldTutorialType.Wreath),
			new TutorialLevelData(10, FieldTutorialType.Back),
		};

		// The loop does not stop at a match, so if several entries match, the last one in the
		// table wins.
		foreach (var element in this._fieldTutorialData) {
			if (element.IsHaveTutorial(this._season, this._level, this._levelType)) {
				this._currentTutorial = element.GetTutorialType();
			}
		}

		if (this._currentTutorial != FieldTutorialType.None) {
			this._isTutorialComplete = false;
			// SetDelta must come before ShowNextStep, because showing a step adds the delta to its
			// root. For example, dX 10 and dY 5 give an offset of (10, -5, 0).
			this.Tutorials [(int)this._currentTutorial].SetDelta (dX, dY);
			var step = this.Tutorials [(int)this._currentTutorial].ShowNextStep ();
			var aspectRatio = (float)Screen.width / (float)Screen.height;
			// For example, a 1024 by 768 screen gives 1.333, which is below 1.5, so the scale
			// passed is about 0.889.
			if (aspectRatio < 1.5f) {
				this.Tutorials [(int)this._currentTutorial].SetScale (aspectRatio / 1.5f);
			}
			// Exist stays false when the first call already ends the tutorial, as with an empty
			// Steps array.
			if (!step.TutorialEnds) {
				if (this.IsBonusTutorial (this._currentTutorial)) {
					this.BonusesController.StartTutorialMode ();
				}

				result.Exist = true;
				this._fc.ForceHintItems(step.HintCoords);
			}
		}
		return result;
	}

	public void ReportSwapEnded() {
		if (!this._isTutorialComplete) {
			this.Tutorials [(int)this._currentTutorial].HideCurrentStep ();
		}
	}

	public void ReportStepFinished() {
		if (!this._isTutorialComplete) {
			Debug.Log("ReportStepFinished");
			// Each finished step advances the tutorial. On the last one, a closing message shows
			// and the coroutine hides it after two seconds.
			var step = this.Tutorials [(int)this._currentTutorial].ShowNextStep ();
			if (step.TutorialEnds) {
				this.YourselfGroup.SetActive(true);
				this.YourselfText.Text = LangManager.GetText (this.Tutorials [(int)this._currentTutorial].PostMessage);
				this.YourselfText.Commit();
				StartCoroutine(WaitAndHideYourselfGroup());
				this._isTutorialComplete = true;
				this.BonusesController.EndTutorialMode();
			}
			else
			{
				// A window step ends the field tutorial here and opens the tutorial window.
				if (step.ShowWindow)
				{
					WindowsController wc = AppController.GetInstance().WindowsController;
					wc.ShowWindow(WindowType.TutorialWindow);
					this._isTutorialComplete = true;
					this.BonusesController.EndTutorialMode();
				}
				this._fc.ForceHintItems(step.HintCoords);
			}
		}
	}

	private IEnumerator WaitAndHideYourselfGroup()
	{
		yield return new WaitForSeconds(2f);
		this.YourselfGroup.SetActive (false);
	}

	public void OnBonusSelected() {
		// Only the bonus tutorial advances on bonus selection. Its ending path matches the one in
		// ReportStepFinished.
		if (!this._isTutorialComplete && IsBonusTutorial(this._currentTutorial)) {
			Debug.Log ("OnBonusSelected");
			var step = this.Tutorials [(int)this._currentTutorial].ShowNextStep ();
			if (step.TutorialEnds) {
				this.YourselfGroup.SetActive(true);
				this.YourselfText.Text = LangManager.GetText (this.Tutorials [(int)this._currentTutorial].PostMessage);
				this.YourselfText.Commit();
				StartCoroutine(WaitAndHideYourselfGroup());
				this._isTutorialComplete = true;
				this.BonusesController.EndTutorialMode();
			} else {
				this._fc.ForceHintItems(step.HintCoords);
			}
		}
	}

	public void OnBonusUseEnded()
	{
	}

	public void OnBonuseUseStarted() {
		if (!this._isTutorialComplete) {
			this.Tutorials [(int)this._currentTutorial].HideCurrentStep ();
		}
	}

	bool IsBonusTutorial (FieldTutorialType type)
	{
		return type == FieldTutorialType.Bonuses;
	}

	public bool GetTutorialState() {
		return this._isTutorialComplete;
	}

	/// <summary>
	/// Checks only the first Bonuses entry in the table. Returns false when IsBelowLevel is false
	/// for the current season and level, and true otherwise or when no such entry exists.
	/// </summary>
	public bool IsCanUseBonus (BonusTypes type) {
		var bonusTutorialType = FieldTutorialType.Bonuses;
		if (bonusTutorialType != FieldTutorialType.None) {
			foreach (var element in _fieldTutorialData) {
				if (element.GetTutorialType() == bonusTutorialType) {
					if (!element.IsBelowLevel(_season, _level)) {
						return false;
					} else {
						break;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the readable level number of the first Bonuses entry, or 0 if there is none.
	/// </summary>
	public int GetBonusAvailableLevel (BonusTypes type) {
		var bonusTutorialType = FieldTutorialType.Bonuses;
		if (bonusTutorialType != FieldTutorialType.None) {
			foreach (var element in this._fieldTutorialData) {
				if (element.GetTutorialType() == bonusTutorialType) {
					return element.GetReadableLevelNumber();
				}
			}
		}
		return 0;
	}
}
