/*
 * Keeps a single lazily created manager that owns the current Level's object list and a Flock, and
 * creates, indexes, deletes, updates, loads and saves LevelObjects. Loading resets the level,
 * picks a folder by platform and local flag, reads the text from disk or from Resources, and turns
 * each levelobject node into a LevelObject that has no scene object yet. CreateObjects then spawns
 * them, and InitFlock and UpdateObjects drive them each frame. Template lookups use the
 * ObjectTypesStore component found in Init. SaveXML writes the same tag layout that ParseXML
 * reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

public class LevelManager : MonoBehaviour {
	//A private static LevelManager instance, exposed through the public Instance property below.
    static LevelManager m_Instance;
	
	private Level m_Level;
	private Flock m_Flock;

	//An object store that maintains a list of all possible objects.
	private LevelObjectTypes		m_ObjectStoreCmp;

	/// <summary>
	/// Both members are allocated here, so the object list exists before any other method runs.
	/// </summary>
	private LevelManager()
	{
		m_Level = new Level();
		m_Flock = new Flock();
	}
	
	//A public accessor to the isntance. In the Instance getter, we check if the internal instance has been assigned.
    //We're not using FindObjectOfType here because we don't want root objects. If we instantiate a prefab,
	//then we have a circular reference.
	public static LevelManager instance
	{
        //This getter ensures that there is always an instance of LevelManager, even if we didn't create one through
		//the inspector.
		get
        {
			//If our internal instance hasn't been created before, then we know that we must be the first instance created.
			//This allows us to easily do lazy initialization.
			if ( m_Instance == null)
			{
				//Default back to creating our own LevelManager in the script. This is primarily for
				//to make it easy to simply "drop in" a mostly non-modified script into a new project and have it
				//still function.
				
				GameObject obj = new GameObject( "Default LevelManager" );
				// m_Instance is assigned only in this getter, so the first access always builds a
				// new GameObject; a LevelManager already placed in the scene is not picked up.
				m_Instance = obj.AddComponent(typeof(LevelManager)) as LevelManager;
				
				//Init is used instead of Awake because we never actually want Unity to call it, we
				//just want to make sure it's loaded.
				m_Instance.Init();
			}
			
			return m_Instance;
		}
	}
	
	private void Init()
	{
		// The store is found by object name; if it is missing, m_ObjectStoreCmp stays null and
		// only a log line records it.
		GameObject ObjectStoreCmp = GameObject.Find( "ObjectTypesStore" );
		m_ObjectStoreCmp = null;
		if(ObjectStoreCmp) 
		{
			m_ObjectStoreCmp = ObjectStoreCmp.GetComponent("LevelObjectTypes") as LevelObjectTypes;
		}

		if( m_ObjectStoreCmp == null ) 
		{
			Debug.Log ("Object store not found!");
		}
	}
	
    public int GetNumObjects()
    {
		if( m_Level.m_Objects == null )
		{
			return 0;
		}

        return m_Level.m_Objects.Count;
    }
    
    public bool IsObjectIndexValid( int Index )
    {
		if( m_Level.m_Objects == null )
		{
			return false;
		}
		
		// A valid index satisfies 0 <= Index < Count; with three objects that is 0 to 2.
		if(Index < 0)
		{
			return false;
		}

		if(Index >= m_Level.m_Objects.Count)
		{
			return false;
		}

        return true;
    }

	public int CreateStaticObject(string TemplateName, Vector3 Position, Vector3 Rotation)
	{
		LevelObject NewObject = new LevelObject();
		// SetDefaults replaces the Position argument with a random placement, so only the template
		// name and rotation carry through.
		NewObject.SetDefaults(TemplateName, Position, Rotation);

		NewObject.CreateObject();
		
        m_Level.m_Objects.Add( NewObject );
        // The returned index is the new last slot; it becomes stale once an earlier object is
        // removed.
        return m_Level.m_Objects.Count-1;
	}
    
    public LevelObject GetObject(int Index)
    {
        // There is no bounds check, so an out-of-range index throws from the List indexer; check
        // IsObjectIndexValid first.
        LevelObject Object = m_Level.m_Objects[Index];
        return Object;
    }

    public int GetObjectIndex( GameObject Object )
    {
        int NumObjects = m_Level.m_Objects.Count;
        int Idx = 0;
        
        
        for ( Idx = 0; Idx < NumObjects; Idx++ )
        {
            // Objects are matched by reference on their spawned GameObject, so passing null
            // matches the first object that has not been spawned.
            if ( m_Level.m_Objects[Idx].m_GameObject == Object )
            {
                return Idx;
            }
        }

        return -1;
    }
    
    public void ResetLevel( bool bResetHintObjectList = false, bool bRandomiseBG = true, bool bResetBG = false )
    {
		if( m_Level.m_Objects == null )
		{
			return;
		}

		for(int i = 0; i < m_Level.m_Objects.Count; i++)
		{
			// Each spawned scene object is destroyed before the list is emptied, so no instances
			// are left orphaned in the scene.
			m_Level.m_Objects[i].DeleteObject();
		}

		m_Level.m_Objects.Clear ();
    }
    
    public void DeleteObject( int Idx )
    {
        if( m_Level.m_Objects[Idx] != null )
        {
            m_Level.m_Objects[Idx].DeleteObject();
        }
        
        // Removing shifts every later object down by one index.
        m_Level.m_Objects.RemoveAt( Idx );
    }

	public int FindObjectTemplate( string Name )
	{
		for(int i = 0; i < m_ObjectStoreCmp.m_Templates.Length; i++)
		{
			if(m_ObjectStoreCmp.m_Templates[i].Name == Name)
			{
				return i;
			}
		}
		
		Debug.Log( "Failed to find template: " + Name );
		
		// An unknown name falls back to the first template instead of failing.
		return 0; //Cube
	}

	public void CreateObjects( bool bResetLevelFirst )
    {
        Debug.Log( "Creating level with " + m_Level.m_Objects.Count + " objects." );

        for( int i = 0; i < m_Level.m_Objects.Count; i++ )
        {
            // CreateObject deletes any existing instance first, so calling this twice does not
            // duplicate scene objects.
            m_Level.m_Objects[i].CreateObject();
        }
    }

	public void InitFlock()
	{
		m_Flock.Init( m_Level.m_Objects );
	}

	public void UpdateObjects( float fDeltaTime )
	{
		m_Flock.Update( m_Level.m_Objects );

		int NumObjects = m_Level.m_Objects.Count;
		for( int i = 0; i < NumObjects; i++ )
		{
			LevelObject CurObject = m_Level.m_Objects[i];
			
			//Bit of a hacky implementation of spooking.
			if(UnityEngine.Random.Range(0,1000) < 1)
			{
				CurObject.m_SpookedTimer = UnityEngine.Random.Range(0.5f,5.2f);
			}
			
			// The timer is not clamped, so it keeps falling below zero between spooks.
			CurObject.m_SpookedTimer -= fDeltaTime;

			if(CurObject.m_GameObject != null)
			{
				// The LevelObject data is authoritative: transforms are overwritten from
				// m_Position and m_Rotation on every call.
				CurObject.m_GameObject.transform.position = m_Level.m_Objects[i].m_Position;
				CurObject.m_GameObject.transform.rotation = m_Level.m_Objects[i].m_Rotation;			
			}
		}
	}
	
	/// <summary>
	/// LevelObject destroys and spawns its scene objects through these two calls.
	/// </summary>
	public void ExtDestroy(GameObject Object)
	{
		UnityEngine.Object.Destroy(Object);
	}
	
	public GameObject ExtInstantiate(GameObject Object, Vector3 Pos, Quaternion Rotation)
	{
		return UnityEngine.Object.Instantiate(Object, Pos, Rotation) as GameObject; 
	}

	public string GetFileFolderPath(bool bIsLocalLevel)
	{
		bool bLoadFromResources = true;
		if(bIsLocalLevel)
		{
			bLoadFromResources = false;
		}

		if(bLoadFromResources)
		{
			// A shipped level in the editor or a Windows player is a file under the project's
			// Resources folder, relative to the working directory; on other platforms it is a
			// Resources path.
			if( Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
			{
				string Directory = "./Assets/Resources/Levels/";
				return Directory;
			}
			else
			{
				return "Levels/";
			}
		}
		else
		{
			string Directory = string.Empty;
			if(Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.Android)
			{
				Directory = Application.persistentDataPath + "/";
			}
			else
			{
				string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				// Documents is appended only when the special-folder path does not already end in
				// it.
				if (!path.EndsWith ("Documents"))
				{
					path = System.IO.Path.Combine(path, "Documents");
				}
	
				Directory = path + "/";
			}

			return Directory;
		}
	}

	public bool LoadLevel( string FileName, bool bStoreUserPalObjects, bool bIsLocalLevel )
    {		
		if( m_Level.m_Objects == null )
		{
			return false;
		}
		
        // Existing scene objects are destroyed before anything is read, so a failed load still
        // leaves an empty level.
        ResetLevel( true, true, true );

		string Directory = GetFileFolderPath(bIsLocalLevel);
		
		if( Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer )
		{
			string Filename = Directory + FileName + ".xml";
			Debug.Log( "Loading uncached level: " + Filename );

			if( System.IO.File.Exists( Filename ) )
			{
				LoadXML( Filename, bStoreUserPalObjects, bIsLocalLevel );
			}
			else
			{
				Debug.Log( "Level not found!" );
			}
		}
		else
		{
			// Resources.Load takes paths without an extension, so ".xml" is added only for the
			// local file; for example, a shipped level "L1" on Android loads as "Levels/L1".
			string Filename = Directory + FileName;
			if(bIsLocalLevel)
			{
				Filename += ".xml";
				Debug.Log( "Loading level locally: " + Filename );
				if( System.IO.File.Exists( Filename ) )
				{
					Debug.Log("Exists...");
					LoadXML( Filename, bStoreUserPalObjects, bIsLocalLevel );
				}
			}
			else
			{
				Debug.Log( "Loading level from resources: " + Filename );
				LoadXML( Filename, bStoreUserPalObjects, bIsLocalLevel );
			}
		}

        // Returns true whenever the object list exists, whether or not a file was found and read.
        return true;
    }

	public bool SaveLevel( string FileName, bool bIsLocalLevel )
	{
		if( m_Level.m_Objects == null )
		{
			return false;
		}

		string Directory = GetFileFolderPath(bIsLocalLevel);
		// A non-local save in the editor writes into Assets/Resources/Levels, where later loads on
		// the same platform read it.
		string Filename = Directory + FileName + ".xml";

		Debug.Log( "Saving level: " + Filename );
		SaveXML( Filename );

		return true;
	}

	private void LoadXML(string Filename, bool bStoreUserPalObjects, bool bIsLocalLevel)
	{
		// Disk paths are read directly; anything else is treated as a Resources TextAsset, whose
		// bytes are wrapped in a stream.
		if(Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer || bIsLocalLevel )
		{
			using( StreamReader CurFile = new StreamReader(Filename) )
			{
				string InputText = CurFile.ReadToEnd();
				
				ParseXML( InputText, bStoreUserPalObjects );
				
				CurFile.Close();
			}
		}
		else
		{
			TextAsset target = (TextAsset)Resources.Load(Filename,typeof(TextAsset));
			if(target != null)
			{
				System.IO.Stream stream = new System.IO.MemoryStream(target.bytes);
				StreamReader CurFile = new StreamReader(stream);
				string InputText = CurFile.ReadToEnd();
				
				ParseXML( InputText, bStoreUserPalObjects);
				
				CurFile.Close();
				stream.Close();
			}
			else
			{
				Debug.Log( "Failed to open text asset XML for reading level" );
			}
		}
	}

	private void SaveXML(string Filename)
    {
        StreamWriter CurFile = System.IO.File.CreateText( Filename );
        // Each object's tags go inside levelobjectlist, after an empty levelinfo block.
        CurFile.Write( "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" );
        
        CurFile.Write( "<levelinfo>\n" );
        CurFile.Write( "</levelinfo>\n" );
        
        CurFile.Write( "<levelobjectlist>\n" );

        for( int idx = 0; idx < m_Level.m_Objects.Count; idx++ )
        {
			m_Level.m_Objects[idx].WriteXML( CurFile );
        }       
        
        CurFile.Write( "</levelobjectlist>\n" );

        // Closing the writer flushes the buffered text to the file.
        CurFile.Close();
    }
    
    private void ParseXML( string InputText, bool bStoreUserPalObjects )
    {
		// This clears the list without destroying scene objects; LoadLevel has already reset them.
		m_Level.m_Objects.Clear();

        XMLParser			Parser = new XMLParser();
        XMLNode				m_XMLTree;
        
        m_XMLTree = Parser.Parse( InputText );

       		//Level level info:		
		XMLNodeList Nodes = m_XMLTree.GetNodeList("levelinfo");
        if(Nodes == null)
        {
            Debug.Log( "No info items found!" );   
        }
        
		//Level objects:
        Nodes = m_XMLTree.GetNodeList("levelobjectlist>0>levelobject");
        if(Nodes == null)
        {
            Debug.Log( "No object items found!" );   
            // A file without an object list leaves the level empty.
            return;
        }
        
        int NumNodes = Nodes.Count;
        for ( int idx = 0; idx < NumNodes; idx++ )
        {
            XMLNode n = (XMLNode)Nodes[idx];
            LevelObject GameObj = new LevelObject();
            
            GameObj.ReadXML( n );
			
			// Parsed objects are not spawned; CreateObjects must be called afterwards.
			m_Level.m_Objects.Add( GameObj );
        }	
    }
}
