using UnityEngine;

/// <summary>
/// Plain data for one spell slot, with no logic of its own.
/// </summary>
class GameSpell
{
    public bool bValid;                 // Whether this is a valid spell.
    public eShoppingItemSpells Type;
    public bool bActive;                // Whether the spell is currently active.
    public float Timer;
    public int NumUsesLeft;
}
