/*
 * Enumerates the five serializable game modes a level can run under.
 */
using UnityEngine;

[System.Serializable]
public enum GameModes
{
	Classic, 
	LimitedTowers, 
	LimitedMoney, 
	InstantDeath, 
	Endless
};
