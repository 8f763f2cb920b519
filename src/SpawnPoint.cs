/*
 * Marks a spawn location for AI or human players and draws a fixed editor icon at its position.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour {

	public enum eSpawnType
	{
		ST_AI_PLAYER,
		ST_HUMAN_PLAYER
	};
	
	public eSpawnType spawnType = eSpawnType.ST_AI_PLAYER;
	public bool Enabled = true;
	public bool DisplayGizmo = true;

	public void OnDrawGizmos () 
	{
		Gizmos.DrawIcon( transform.position, "SpawnAI.png" ); 
	}
}
