using UnityEngine;
using Alnero;

public class PopupCharityHearts : PopupMessagePanel
{
	
	public PackedSprite sprWaterAid;
	public SpriteText txtWaterAid01;
	public SpriteText txtWaterAid02;
	public SpriteText txtCounterHearts;
	
	void OnCharityURLEvent()
	{
		string strCharityURL = "http://www.fairygame.example/charity";
		Application.OpenURL(strCharityURL);	
	}
	
	public override void OnEnable()
	{
		// Each time the panel is shown the counter shows an updating message until the charity
		// total comes back from the web service.
		txtCounterHearts.SetCharacterSize(38f);
		txtCounterHearts.Text = TextManager.GetText("MSG_UPDATING");
		WebServiceManager.instance.StartRetrievingCharityHearts();
	}
	
	
	 public override void Start()
	{
		// Russian gets a different sprite frame and text keys; every other language uses frame 0
		// and the WATERAID keys.
		if (TextManager.GetLanguageCode() == "ru")
		{
			sprWaterAid.PlayAnim(1);						
			txtWaterAid01.Text = TextManager.GetText("MSG_ARC_01");
			txtWaterAid02.Text = TextManager.GetText("MSG_ARC_02");
		}
		else
		{
			sprWaterAid.PlayAnim(0);			
			txtWaterAid01.Text = TextManager.GetText("MSG_WATERAID_01");
			txtWaterAid02.Text = TextManager.GetText("MSG_WATERAID_02");
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		bool bSuccess;
		if (WebServiceManager.instance.IsWebServiceComplete(out bSuccess) && bSuccess)
		{
			txtCounterHearts.Text = WebServiceManager.instance.GetNumCharityHearts().ToString();
		}
	}
	
	void OnPlayGaltelorClubEvent()
	{
		string strCharityURL = "http://www.fairygame.example";
		Application.OpenURL(strCharityURL);	
	}
}
