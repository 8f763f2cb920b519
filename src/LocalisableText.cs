using UnityEngine;

public class LocalisableText : MonoBehaviour {
	
	public string LocalisedTextID=""; // Enter ID in Text Asset (eg LEVEL COMPLETE)
	
	// Use this for initialization
	void Start () {
		Localise();
	}
	
	void Localise() {
		
		TextMesh Text=gameObject.GetComponent<TextMesh>();
		if(Text!=null)
		{
			Text.text=TextManager.GetText(LocalisedTextID);
		}
		// change fonts for...
		if (Text!=null && TextManager.GetLanguageCode()=="zh")
		   {
			// For Chinese, any bold or italic style set on the label is dropped.
			Text.fontStyle=FontStyle.Normal;
		   }
	}
}
