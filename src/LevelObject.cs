/*
 * Holds one level object's data: template name, position, rotation, velocity, material index and
 * runtime values, plus an optional spawned GameObject. CreateObject finds the template through the
 * ObjectTypesStore and LevelManager, instantiates its DisplayPrefab under DynamicObjects,
 * randomises its scale and reapplies the material index; DeleteObject destroys that instance.
 * ReadXML and WriteXML convert the fields to and from the levelobject tags that LevelManager reads
 * and writes. LevelManager.UpdateObjects copies m_Position and m_Rotation onto the spawned
 * transform.
 */
using System;
using UnityEngine; 
using System.IO;

//This is the class used for all dynamic level objects:
public class LevelObject
{
	public int m_Type;
	public float m_Radius;
	public float m_SpookedTimer;
    public float m_RenderScale;
    public int m_BinIndex;

	public bool m_bPaused;
	public string m_TemplateName;
	public Vector3 m_Position;
	public Quaternion m_Rotation;

	public Vector3 m_LinearVelocity;
	public int m_MaterialIndex;
	#region CreationCode
	//Internal game object instance placed in the scene for this level object
    public GameObject m_GameObject;
	#endregion
	public LevelObject()
	{
		m_Position.x = 0.0f;
		m_Position.y = 0.0f;
		m_Position.z = 0.0f;
		// A default Quaternion is all zeros rather than the identity, so it is set explicitly.
		m_Rotation = Quaternion.identity;

		m_LinearVelocity.x = 0.0f;
		m_LinearVelocity.y = 0.0f;
		m_LinearVelocity.z = 0.0f;

        m_GameObject = null;
		m_MaterialIndex = 0;
        m_bPaused = false;
	}
	
	public void DeleteObject()
	{
        if( m_GameObject != null )
        {
            LevelManager.instance.ExtDestroy( m_GameObject );
            // Clearing the reference makes repeated calls do nothing, which lets CreateObject call
            // this first.
            m_GameObject = null;
        }
    }
	
    public void Awake()
    {
    }
    
    public void Pause( bool bPause )
    {
        m_bPaused = bPause;
    }

	public Vector3 GetPosition()
	{
		return m_Position;
	}


	public Quaternion GetRotation()
	{
		return m_Rotation;
	}

	public void SetPosition( Vector3 Pos )
	{
		m_Position = Pos;
	}

	public void SetRotation(Quaternion Rot )
	{
		m_Rotation = Rot;
	}
	
	public int GetMaterialIndex()
	{
		return m_MaterialIndex;
	}

	public void SetMaterialIndex( int Index )
	{
		// Clamps to the template's material count; when there are none the index ends at 0 and no
		// material is set.
		int NumMaterials = GetNumMaterials();
		m_MaterialIndex = Index;

		// With three materials, 5 becomes 2 and -1 becomes 0.
		if( m_MaterialIndex >= NumMaterials )
		{
			m_MaterialIndex = NumMaterials - 1;
		}

		if( m_MaterialIndex < 0 )
		{
			m_MaterialIndex = 0;
		}
	
		LevelObjectTypeTemplate Template = GetObjectStoreTemplate();
		if( Template != null && NumMaterials > 0 )
		{
			// This runs only when the template has materials, and it then requires m_GameObject to
			// be spawned.
			Renderer[] Renderers = m_GameObject.GetComponentsInChildren<Renderer>();
			foreach( Renderer Renderer in Renderers )
			{
				Renderer.material = Template.Materials[ m_MaterialIndex ];
			}	
		}
	}


	private LevelObjectTypeTemplate GetObjectStoreTemplate()
	{
		// The store is looked up by name on every call.
		GameObject ObjectStoreCmp = GameObject.Find( "ObjectTypesStore" );
		LevelObjectTypes Cmp = null;
		if(ObjectStoreCmp) 
		{
			Cmp = ObjectStoreCmp.GetComponent("LevelObjectTypes") as LevelObjectTypes;
		}

		if( Cmp == null ) 
		{
			return null;
		}

		// FindObjectTemplate maps unknown names to template 0.
		int Idx = LevelManager.instance.FindObjectTemplate( m_TemplateName );
		if( Idx == -1 )
		{
			return null;
		}

		return Cmp.m_Templates[Idx];
	}

	public int GetNumMaterials()
	{
		LevelObjectTypeTemplate Template = GetObjectStoreTemplate();
		if( Template != null )
		{
			// Returns 0 when the store or template cannot be found.
			int NumMaterials = Template.Materials.Length;
			return NumMaterials;
		}
		
		return 0;
	}

	//Creates the object and gets it placed in the scene.
	public void CreateObject()
	{		
		DeleteObject();
		
		//Grab the parent object within our empty hierarchy:
		GameObject DynamicObjects = GameObject.Find( "DynamicObjects" );
		
		//Grab the object store component to point us at our template:
		GameObject ObjectStore = GameObject.Find( "ObjectTypesStore" );
		LevelObjectTypes ObjectStoreCmp = null;
		if(ObjectStore) 
		{
			ObjectStoreCmp = ObjectStore.GetComponent("LevelObjectTypes") as LevelObjectTypes;
		}

		if( ObjectStoreCmp == null )
		{
			Debug.Log ("Object store not found!");
			return;
		}
		
		//Figure out which template we'll be using based upon the name:
		int TemplateIdx = LevelManager.instance.FindObjectTemplate( m_TemplateName );
		
		Vector3 Pos = new Vector3( m_Position.x, m_Position.y, m_Position.z );
		Quaternion Rotation = new Quaternion( m_Rotation.x, m_Rotation.y, m_Rotation.z, m_Rotation.w );
		
		// An unknown template name resolves to index 0, so the first template's prefab is spawned.
		GameObject CurObject = LevelManager.instance.ExtInstantiate( ObjectStoreCmp.m_Templates[TemplateIdx].DisplayPrefab, Pos, Rotation );
		CurObject.transform.parent = DynamicObjects.transform;
		CurObject.name = m_TemplateName;
		
		m_Type = TemplateIdx;
		m_Radius = ObjectStoreCmp.m_Templates[TemplateIdx].Radius;
		m_SpookedTimer = 0.0f;
        // The scale is re-rolled on every spawn and is never saved, so it changes between loads.
        m_RenderScale = UnityEngine.Random.Range( 0.8f, 1.3f );
        m_BinIndex = 0;
		m_bPaused = false;
		
		CurObject.transform.localScale = new Vector3( m_RenderScale, m_RenderScale, m_RenderScale );
		
		//Store our object: this is how we relate a LevelObject to a game object in the world:
		m_GameObject = CurObject;
		
		// The stored index, from ReadXML or the default 0, is reapplied now that m_GameObject
		// exists, because SetMaterialIndex paints that object's renderers.
		SetMaterialIndex( GetMaterialIndex() );
	}
	
	public void UpdateObject( float fDeltaTime )
	{
		
	}

	public void SetDefaults(string a_TemplateName, Vector3 a_Position, Vector3 a_Rotation)
	{
		m_TemplateName = a_TemplateName;
		m_Position = a_Position;
		// The rotation vector is read as Euler angles in degrees.
		m_Rotation = Quaternion.Euler(a_Rotation);
		
		m_MaterialIndex = 0;

		// The position argument is overwritten: x and z fall in [-20, 20] and y in [-3, 13].
		m_Position.x = UnityEngine.Random.Range( -20.0f, 20.0f );
        m_Position.y = UnityEngine.Random.Range( -3.0f, 13.0f);
		m_Position.z = UnityEngine.Random.Range( -20.0f, 20.0f );
	}
	
    public void GuiCall( GUIStyle CurrentStyle )
    {
		
	}
    
    private void GuiCall_StaticObject( GUIStyle CurrentStyle )
    {        
	}
	
	private void GuiCall_DynamicObject( GUIStyle CurrentStyle )
	{
	}

    public void ReadXML( XMLNode n )
    {
		bool bDebug = false;
		
		// The template name is optional and keeps its previous value when absent.
		if(n.GetValue("templatename>0>_text") != null)
		{
			m_TemplateName = n.GetValue("templatename>0>_text");
            if ( bDebug ) 
            {
                Debug.Log( "templatename: " + m_TemplateName );
            }
        }
        
        // Every other tag is required; a missing one gives float.Parse a null and throws. Values
        // are parsed in the current culture, matching the default formatting WriteXML uses.
        m_Position.x = float.Parse( n.GetValue("positionx>0>_text") );
        if ( bDebug ) 
        {
            Debug.Log( "positionx: " + m_Position.x );
        }
        
        m_Position.y = float.Parse( n.GetValue("positiony>0>_text") );
        if ( bDebug ) 
        {
            Debug.Log( "positiony: " + m_Position.y );
        }
        
        m_Position.z = float.Parse( n.GetValue("positionz>0>_text") );
        if ( bDebug ) 
        {
            Debug.Log( "positionz: " + m_Position.z );
        }

        // The four quaternion components are stored as read, without normalising.
        m_Rotation.x = float.Parse( n.GetValue("rotationx>0>_text") );
        if ( bDebug ) 
        {
            Debug.Log( "rotationx: " + m_Rotation.x );
        }

        m_Rotation.y = float.Parse( n.GetValue("rotationy>0>_text") );
        if ( bDebug ) 
        {
            Debug.Log( "rotationy: " + m_Rotation.y );
        }

        m_Rotation.z = float.Parse( n.GetValue("rotationz>0>_text") );
        if ( bDebug ) 
        {
            Debug.Log( "rotationz: " + m_Rotation.z );
        }
        
        m_Rotation.w = float.Parse( n.GetValue("rotationw>0>_text") );
        if ( bDebug ) 
        {
            Debug.Log( "rotationw: " + m_Rotation.w );
        }

        m_LinearVelocity.x = float.Parse( n.GetValue("linearvelocityx>0>_text") );
        if ( bDebug ) 
        {
            Debug.Log( "linearvelocityx: " + m_LinearVelocity.x );
        }

        m_LinearVelocity.y = float.Parse( n.GetValue("linearvelocityy>0>_text") );
        if ( bDebug ) 
        {
            Debug.Log( "linearvelocityy: " + m_LinearVelocity.y );
        }

        m_LinearVelocity.z = float.Parse( n.GetValue("linearvelocityz>0>_text") );
        if ( bDebug ) 
        {
            Debug.Log( "linearvelocityz: " + m_LinearVelocity.z );
        }

        m_MaterialIndex = int.Parse( n.GetValue("materialindex>0>_text") );
        if ( bDebug ) 
        {
            Debug.Log( "materialindex: " + m_MaterialIndex );
        }
    }

    public void WriteXML( StreamWriter CurFile )
    {
		// Only the data fields are written; spook timer, scale, type and radius are rebuilt on the
		// next spawn.
		CurFile.Write( "\t<levelobject>\n" );
		CurFile.Write( "\t\t<templatename>"							+ m_TemplateName			+"</templatename>\n" );
		CurFile.Write( "\t\t<positionx>"								+ m_Position.x				+"</positionx>\n" );
		CurFile.Write( "\t\t<positiony>"								+ m_Position.y				+"</positiony>\n" );
		CurFile.Write( "\t\t<positionz>"								+ m_Position.z				+"</positionz>\n" );

		CurFile.Write( "\t\t<rotationx>"								+ m_Rotation.x				+"</rotationx>\n" );
		CurFile.Write( "\t\t<rotationy>"								+ m_Rotation.y				+"</rotationy>\n" );
		CurFile.Write( "\t\t<rotationz>"								+ m_Rotation.z				+"</rotationz>\n" );
		CurFile.Write( "\t\t<rotationw>"								+ m_Rotation.w				+"</rotationw>\n" );

		CurFile.Write( "\t\t<linearvelocityx>"					+ m_LinearVelocity.x		+"</linearvelocityx>\n" );
		CurFile.Write( "\t\t<linearvelocityy>"					+ m_LinearVelocity.y		+"</linearvelocityy>\n" );
		CurFile.Write( "\t\t<linearvelocityz>"					+ m_LinearVelocity.z		+"</linearvelocityz>\n" );

		CurFile.Write( "\t\t<materialindex>"						+ m_MaterialIndex			+"</materialindex>\n" );
		

        CurFile.Write( "\t</levelobject>\n" );
    }
}
