/*
 * Tutorial operations; none is -1, so real operations run 0 through 5.
 */
using UnityEngine;

public enum LevelTutorialOperation
{
    none = -1,
    swap = 0,
    combos = 1,
    click = 2,
    singleBonus = 3,
    lineBonus = 4,
    mixerBonus = 5,
}
