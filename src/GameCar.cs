using UnityEngine;

/// <summary>
/// A plain record pairing a player with their race standing.
/// </summary>
public class GameCar
{
    public GamePlayer Player;
    public int Position;                    // The final position of the player.
    public float LapPositionFloat;


}
