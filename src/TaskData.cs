/*
 * Holds a level's star thresholds, its move count and the list of goals built from the level's
 * target counts. Read must run before ContainsTarget or GetTarget, because Targets is only created
 * there and would otherwise be null.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskData
{
	public int Bronze;
	public int Silver;
	public int Gold;
	public int Moves;

	public List<LevelTarget> Targets;

    public TaskData()
    {
    }

	/// <summary>
	/// A linear scan that is true as soon as any goal has the given type.
	/// </summary>
	public bool ContainsTarget(TaskType type)
	{
		foreach (LevelTarget target in Targets)
		{
			if (target.Type == type)
			{
				return true;
			}
		}
		return false;
	}
    /// <summary>
    /// Returns the first goal of that type, or null when there is none. Because the uncoloured bird
    /// goal is added before the per-colour bird goals, GetTarget(bird) returns the uncoloured one
    /// when both exist.
    /// </summary>
    public LevelTarget GetTarget(TaskType type)
    {
        foreach (LevelTarget target in Targets)
        {
            if (target.Type == type)
            {
                return target;
            }
        }
        return null;
    }

	public void Read(LevelLoading.Level level)
	{
		Bronze = level.bronze;
		Silver = level.silver;
		Gold = level.gold;
        // Each Read adds whatever ConsumeEverydayGiftMoves returns, so reading a task again calls
        // it again.
        Moves = level.moves + UserDataHolder.ConsumeEverydayGiftMoves();

		Targets = new List<LevelTarget>();
		// The array index becomes the colour. For example, colors[2] = 15 gives a tile goal of
		// colour (TaskColor)2 with quantity 15, and a count of zero or less adds no goal.
		for (int i = 0; i < level.targets.colors.Length; i++)
		{
			if (level.targets.colors[i] > 0)
			{
				LevelTarget target = new LevelTarget
				{
					Type = TaskType.tile,
					Color = (TaskColor)i,
					Quantity = level.targets.colors[i],
				};
				Targets.Add(target);
			}
		}
		if (level.targets.yeti > 0)
		{
			LevelTarget target = new LevelTarget
			{
				Type = TaskType.yeti,
				Quantity = level.targets.yeti,
			};
			Targets.Add(target);
		}
		if (level.targets.yeti_1 > 0)
		{
			LevelTarget target = new LevelTarget
			{
				Type = TaskType.yeti_1,
				Quantity = level.targets.yeti_1,
			};
			Targets.Add(target);
		}
		if (level.targets.yeti_2 > 0)
		{
			LevelTarget target = new LevelTarget
			{
				Type = TaskType.yeti_2,
				Quantity = level.targets.yeti_2,
			};
			Targets.Add(target);
		}
        if (level.targets.bird > 0)
        {
            LevelTarget target = new LevelTarget
            {
                Type = TaskType.bird,
                Quantity = level.targets.bird,
            };
            Targets.Add(target);
        }
        
        // Colour-specific bird goals share TaskType.bird with the uncoloured one, so one type can
        // appear several times in Targets.
        for (int i = 0; i < level.targets.bird_color.Length; i++)
        {
            if (level.targets.bird_color[i] > 0)
            {
                LevelTarget target = new LevelTarget
                {
                    Type = TaskType.bird,
                    Color = (TaskColor)i,
                    Quantity = level.targets.bird_color[i],
                };
                Targets.Add(target);
            }
        }
        if (level.targets.elf > 0)
		{
			LevelTarget target = new LevelTarget
			{
				Type = TaskType.elf,
				Quantity = level.targets.elf,
			};
			Targets.Add(target);
		}
		if (level.targets.wreath > 0)
		{
			LevelTarget target = new LevelTarget
			{
				Type = TaskType.wreath,
				Quantity = level.targets.wreath,
			};
			Targets.Add(target);
		}
        if (level.targets.diamond > 0)
        {
            LevelTarget target = new LevelTarget
            {
                Type = TaskType.diamond,
                Quantity = level.targets.diamond,
            };
            Targets.Add(target);
        }
		// The ice count becomes a "back" goal, and the bag count below becomes a "down" goal.
		if (level.targets.ice > 0)
		{
			LevelTarget target = new LevelTarget
			{
                Type = TaskType.back,
				Quantity = level.targets.ice,
			};
			Targets.Add(target);
		}
        if (level.targets.bag > 0)
        { 
           LevelTarget target = new LevelTarget
            {
                Type = TaskType.down,
                Quantity = level.targets.bag,
            };
            Targets.Add(target);
        }
	}
}
