/*
 * Victory window choices: Next 0, Replay 1, AnoterMode 2, Close 3.
 */
using UnityEngine;

public enum VictoryWindowResult
{
	Next = 0,
	Replay,
	AnoterMode,
	Close,
}
