using UnityEngine;
using System.Collections;

/// <summary>
/// Loads a random image, named in a comma-separated setting, onto TexturableObject and records
/// whether it carries a link.
/// </summary>
public class TextureFromWebService : MonoBehaviour
{
    private bool ready;
    private bool busy;
    private bool useLink;
    
    public bool ReadyToDisplay
    {
        get { return ready; }
    }
    
    public bool UseLink
    {
        get { return useLink; }
    }
    
    public string UrlBaseSetting = "InterstitialBase";
    public string UrlImagesSetting = "InterstitialImages";
    public GameObject TexturableObject;
    
	// Use this for initialization
	void Start ()
    {
        if (TexturableObject == null)
        {
            TexturableObject = this.gameObject;
        }
		StartCoroutine(ChangeTexture());
	}
    
    /// <summary>
    /// busy is set before the first yield, so when OnEnable's download is in flight the call from
    /// Start exits at once.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(ChangeTexture());
    }
    
    /// <summary>
    /// Deactivation stops the download in flight; OnEnable starts a new one.
    /// </summary>
    void OnDisable()
    {
        busy = false;
    }
    
    // collect a texture from the web service for standard Ads, as required
    IEnumerator ChangeTexture()
    {
        if (busy || WebServiceHandler.instance == null || !WebServiceHandler.instance.SettingsAvailable())
            yield break;
        
        string baseURL = WebServiceHandler.instance.GetSettingString(UrlBaseSetting, null);
        // Splitting an empty string gives one empty entry, so Length is never 0 here. The
        // empty-entry check below catches it.
        string[] images = WebServiceHandler.instance.GetSettingString(UrlImagesSetting, string.Empty).Split(',');
        
        if (string.IsNullOrEmpty(baseURL) || images.Length == 0)
            yield break;
        
        string chosenURL = images[Random.Range(0, images.Length)];
        if (string.IsNullOrEmpty(chosenURL))
            yield break;
        
        // A leading '*' marks an image with no link: "*a.png" loads "a.png" and, once it is shown,
        // sets UseLink to false.
        bool link;
        if (chosenURL[0] == '*')
        {
            chosenURL = chosenURL.Substring(1);
            link = false;
        }
        else
        {
            link = true;
        }
        
        // Joined as-is, so the base setting must end with its own separator.
        string textureURL = baseURL + chosenURL;
        
        busy = true;
        Debug.Log("Getting texture " + textureURL);
        
        WWW www = new WWW(textureURL);
        yield return www;
        
        Debug.Log("Got texture " + textureURL);

        // On failure ready and UseLink keep their earlier values and the previous texture stays.
        if (string.IsNullOrEmpty(www.error) && www.textureNonReadable != null)
        {
            TexturableObject.renderer.material.mainTexture = www.textureNonReadable;

            ready = true;
            useLink = link;
        }
        else Dbug.log("Error: {0}, texture:{1}", www.error, www.textureNonReadable != null);
        
        www.Dispose();
        busy = false;
    }
}
