/*
 * Three store kinds numbered in order: Google 0, Ios 1, Yandex 2.
 */
using UnityEngine;

public enum StoreTypes
{
	Google,
	Ios,
	Yandex,
}
