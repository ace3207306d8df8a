/*
 * Collects found combinations sorted into lists by kind, plus a separate list of single items in
 * Boots. ToString walks the six combination lists in a fixed order and prints their centers and
 * item coordinates. The count methods sum the list sizes, either including Boots or keeping it
 * apart.
 */
using System.Collections.Generic;

public class ComboInfoContainer
{
	public List<CombinationInfo> Simple;
	public List<CombinationInfo> Crosses;
	public List<CombinationInfo> LongHorizontal;
	public List<CombinationInfo> LongVertical;
	public List<CombinationInfo> SuperLong;
	public List<CombinationInfo> SameColor;
	/// <summary>
	/// Holds bare items rather than combinations, so ToString prints none of them and only the
	/// count methods see them.
	/// </summary>
	public List<BaseItem> Boots;
	
	/// <summary>
	/// Every list starts empty, so callers can add to it at once and the counts and ToString never
	/// meet a null list.
	/// </summary>
	public ComboInfoContainer()
	{
		Simple = new List<CombinationInfo> ();
		Crosses = new List<CombinationInfo> ();
		LongHorizontal = new List<CombinationInfo> ();
		LongVertical = new List<CombinationInfo> ();
		SuperLong = new List<CombinationInfo>();
		Boots = new List<BaseItem> ();
		SameColor = new List<CombinationInfo> ();
	}

	/// <summary>
	/// An empty container yields an empty string. Each non-empty list adds a header line, then, for
	/// each of its combinations, a center line if a center is set and an items line if it has
	/// items.
	/// </summary>
	public override string ToString ()
	{
		string summary = string.Empty;

		if (Simple.Count > 0)
		{
			summary += "simple: \n";
			foreach (CombinationInfo info in Simple)
			{
				if (info.Center != null)
				{
					summary += "center: " + info.Center.Coords + "\n";
				}
				if (info.Items.Count > 0)
				{
					summary += "items: ";
					foreach (BaseItem item in info.Items)
					{
						// Coordinates are appended with no separator, so two items print as their
						// two Coords strings run together.
						summary += item.Coords;
					}
					summary += "\n";
				}
			}
		}

		if (Crosses.Count > 0)
		{
			summary += "crosses: \n";
			foreach (CombinationInfo info in Crosses)
			{
				if (info.Center != null)
				{
					summary += "center: " + info.Center.Coords + "\n";
				}
				if (info.Items.Count > 0)
				{
					summary += "items: ";
					foreach (BaseItem item in info.Items)
					{
						summary += item.Coords;
					}
					summary += "\n";
				}
			}
		}
		
		if (LongHorizontal.Count > 0)
		{
			summary += "LongH: \n";
			foreach (CombinationInfo info in LongHorizontal)
			{
				if (info.Center != null)
				{
					summary += "center: " + info.Center.Coords + "\n";
				}
				if (info.Items.Count > 0)
				{
					summary += "items: ";
					foreach (BaseItem item in info.Items)
					{
						summary += item.Coords;
					}
					summary += "\n";
				}
			}
		}

		if (LongVertical.Count > 0)
		{
			summary += "LongV: \n";
			foreach (CombinationInfo info in LongVertical)
			{
				if (info.Center != null)
				{
					summary += "center: " + info.Center.Coords + "\n";
				}
				if (info.Items.Count > 0)
				{
					summary += "items: ";
					foreach (BaseItem item in info.Items)
					{
						summary += item.Coords;
					}
					summary += "\n";
				}
			}
		}

		if (SuperLong.Count > 0)
		{
			summary += "SuperLong: \n";
			foreach (CombinationInfo info in SuperLong)
			{
				if (info.Center != null)
				{
					summary += "center: " + info.Center.Coords + "\n";
				}
				if (info.Items.Count > 0)
				{
					summary += "items: ";
					foreach (BaseItem item in info.Items)
					{
						summary += item.Coords;
					}
					summary += "\n";
				}
			}
		}

		if (SameColor.Count > 0)
		{
			summary += "SameColor: \n";
			foreach (CombinationInfo info in SameColor)
			{
				if (info.Center != null)
				{
					summary += "center: " + info.Center.Coords + "\n";
				}
				if (info.Items.Count > 0)
				{
					summary += "items: ";
					foreach (BaseItem item in info.Items)
					{
						summary += item.Coords;
					}
					summary += "\n";
				}
			}
		}
		return summary;
	}

	public bool IsHasCombos()
	{
		// Includes Boots, so a container holding only a boot item still counts as having combos.
		// With all seven lists empty the sum is 0 and the result is false.
		return Simple.Count + Crosses.Count + LongHorizontal.Count + LongVertical.Count + SuperLong.Count + Boots.Count + SameColor.Count > 0;
	}

	public int BootsLength()
	{
		return Boots.Count;
	}

	/// <summary>
	/// Equals the IsHasCombos sum minus BootsLength; for example, two Simple, one Crosses and three
	/// Boots give 3 here and 3 from BootsLength.
	/// </summary>
	public int NoBootsLength()
	{
		return Simple.Count + Crosses.Count + LongHorizontal.Count + LongVertical.Count + SuperLong.Count + SameColor.Count;
	}
}
