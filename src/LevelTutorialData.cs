/*
 * Builds tutorial steps by converting each loader Tutorial with TutorialStepData.Read. Both Read
 * overloads append in input order and never clear Steps, so reading twice duplicates every step.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelTutorialData
{
    public List<TutorialStepData> Steps;

    public LevelTutorialData()
    {
        Steps = new List<TutorialStepData>();
    }

	public void Read(LevelLoading.Level level)
    {
        foreach (LevelLoading.Tutorial step in level.tutorial)
		{
			TutorialStepData data = new TutorialStepData();
			data.Read(step);
			Steps.Add(data);
        }
    }

    public void Read(List<LevelLoading.Tutorial> input)
    {
        foreach (LevelLoading.Tutorial step in input)
        {
            TutorialStepData data = new TutorialStepData();
            data.Read(step);
            Steps.Add(data);
        }
    }
}
