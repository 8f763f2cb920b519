using System.Collections.Generic;

/// <summary>
/// Holds the level's objects; the list starts empty and is never null.
/// </summary>
public class Level
{
	//The list of all objects:
	public List<LevelObject> m_Objects;

	public Level()
	{
		m_Objects = new List<LevelObject>();
    } 
}
