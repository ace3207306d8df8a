/*
 * Holds one tutorial's steps and shows them in order. ShowNextStep hides the previous step's root,
 * shows and fills the current one, moves it by the stored delta and reports its hint cells. A
 * window step instead reports ShowWindow without advancing. Asking past the last step disables the
 * whole object and reports the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialStepObject
{
	public GameObject Root;
	public TextMeshController TextMesh;
	public LangElement Tip;
	public List<ItemCoords> HintCoords;
	public bool IsBonusSelect;
	public bool IsWindow;
}

public class FieldTutorial : MonoBehaviour 
{
	public TutorialStepObject[] Steps;
	public LangElement PostMessage;

	private int _currentStep = 0;
	private Vector3 _delta;

	public void SetScale(float scale) {

	}

	public void SetDelta(float dX, float dY)
	{
		// Y is negated, so a positive dY moves step roots down.
		this._delta = new Vector3(dX, -dY, 0f);
	}

	public ShowTutorialResult ShowNextStep()
	{
		var result = new ShowTutorialResult();
		if (this._currentStep < this.Steps.Length)
		{
			if (this._currentStep > 0) 
			{
				this.Steps [this._currentStep - 1].Root.SetActive (false);
			}

			if (!Steps[this._currentStep].IsWindow)
			{
				this.Steps [this._currentStep].Root.SetActive (true);
				this.Steps [this._currentStep].TextMesh.Text = LangManager.GetText (this.Steps [this._currentStep].Tip);
				this.Steps [this._currentStep].TextMesh.Commit ();
				if (!Steps[this._currentStep].IsBonusSelect)
				{
					// The delta is added to the root's scene position, not assigned. Bonus-select
					// steps keep their scene position.
					this.Steps [this._currentStep].Root.transform.localPosition += this._delta;
				}
				result.HintCoords = this.Steps [this._currentStep].HintCoords;
				result.SelectBonus = Steps[this._currentStep].IsBonusSelect;
				this._currentStep++;
				result.TutorialEnds = false;

			}
			else
			{
				// _currentStep is not advanced and TutorialEnds stays false, so the next call
				// returns the same window step.
				result.ShowWindow = true;
			}
		}
		else
		{
			gameObject.SetActive (false);
			result.TutorialEnds = true;
		}
		return result;
	}

	public void HideCurrentStep()
	{
		if (this._currentStep > 0) 
		{
			this.Steps [this._currentStep - 1].Root.SetActive (false);
		}
	}

}

public class ShowTutorialResult
{
	public bool TutorialEnds;
	public List<ItemCoords> HintCoords;
	public bool ShowWindow;
	public bool SelectBonus;
}
