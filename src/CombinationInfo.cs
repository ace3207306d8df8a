/*
 * Groups board items into one combination with an optional center item.
 */
using System.Collections.Generic;

public class CombinationInfo
{
	public BaseItem Center;
	public List<BaseItem> Items;

	public CombinationInfo()
	{
		Items = new List<BaseItem> ();
	}
}
