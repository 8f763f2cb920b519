/*
 * Defines six spell kinds as enum values numbered zero to five in declaration order.
 */
using UnityEngine;

public enum eSpellType
{
	ST_SPEEDBURST,
	ST_HEARTMAGNET,
	ST_DIRECTSPELL,
	ST_HOMINGSPELL,
	ST_SHIELD,
	ST_POWEROFSIRENIX
};
