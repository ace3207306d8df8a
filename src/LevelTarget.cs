/*
 * Holds one level goal: task kind, colour and amount, with a field-by-field copy and a
 * "Type(Color): Quantity" text form.
 */
using UnityEngine;

public class LevelTarget 
{
    public TaskType Type;
	public TaskColor Color;
    public int Quantity;

	public LevelTarget()
	{
		Type = TaskType.none;
		Color = TaskColor.none;
	}

	public LevelTarget Clone() 
	{
		return new LevelTarget{Type = Type, Color = Color, Quantity = Quantity};
	}

	public override string ToString()
	{
		return string.Format("{0}({1}): {2}", Type, Color, Quantity);
	}
}
