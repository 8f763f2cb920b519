// The "MainMenu" scene: the menu panels under "CameraMenuPanels" (brought in by
// "MainPanelManager") and the popups under "CameraPopupPanels", every button wired to the handler
// it calls, the list-row prefabs, and the managers.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Builds the managers first, because the panels and popups take references to them;
		/// MainMenuPanel, for one, wires Help to the PopupManager. The menu panels come next, then
		/// the popups.
		/// </summary>
		static void MainMenu()
		{
			Transitions();
			GameObject managers = Build.Obj( "Managers" );
			MusicManager music = managers.AddComponent<MusicManager>();
			// The music manager plays through an AudioSource on Managers itself and gets a single
			// clip.
			music.m_AudioPlayback = managers.AddComponent<AudioSource>();
			music.m_Tracks = new[] { Build.Clip( "MenuMusic" ) };
			MainMenuManager mmm = managers.AddComponent<MainMenuManager>();
			mmm.clipButtonClick = Build.Clip( "ButtonClick" );
			// LevelsData makes the five LevelData children under Managers.
			mmm.levelsData = LevelsData( managers );
			PopupManager popups = managers.AddComponent<PopupManager>();
			// IAPManager goes on a root object of its own, not on Managers.
			Build.Add<IAPManager>( "IAPManager" );
			// Options.Server comes from --server, or from its default.
			managers.AddComponent<WebServiceManager>().BaseURL = Options.Server;

			GameObject menuCamera = Build.Obj( "CameraMenuPanels" );
			menuCamera.AddComponent<Camera>();
			menuCamera.AddComponent<AudioSource>();
			GameObject panels = Build.Obj( "MainPanelManager", menuCamera );
			GameObject mainPanel = MainMenuPanel( panels, popups );
			LevelSelectPanel( panels );
			ShopPanel( panels );
			AchievementsPanel( panels );
			// The UIPanelManager is added only once all four panels exist under MainPanelManager.
			// initialPanel makes MainMenuPanel the panel that is shown first.
			mmm.menuPanelManager = panels.AddComponent<UIPanelManager>();
			mmm.menuPanelManager.initialPanel = mainPanel;

			GameObject popupCamera = Build.Obj( "CameraPopupPanels" );
			popupCamera.AddComponent<Camera>();
			popupCamera.AddComponent<AudioSource>();
			GameObject popupPanels = Build.Obj( "PopupPanelManager", popupCamera );
			// leaveEmpty picks the buttons each popup gets: MessageOk keeps only OK,
			// MessageCancelOk keeps OK and Cancel, and BuyItem keeps only Cancel.
			popups.popupMsgOkPanel = Popup<PopupMessagePanel>( "MessageOk", popupPanels, "btnCancel", "btnNo" );
			popups.popupMsgCancelOkPanel = Popup<PopupMessagePanel>( "MessageCancelOk", popupPanels, "btnNo" );
			popups.popupAchievementsPanel = AchievementsPopup( popupPanels );
			popups.popupBuyItemPanel = Popup<PopupBuyShopItem>( "BuyItem", popupPanels, "btnOK", "btnNo" );
			popups.popupCharityHeartsPanel = CharityPopup( popupPanels );
			popups.popupCouponCodesPanel = CouponPopup( popupPanels );
			popups.popupOtionsPanel = OptionsPopup( popupPanels );
			// The popup manager is added after every popup exists. The true argument also reaches
			// inactive popups, and every popup type here derives from PopupMessagePanel, so each
			// one gets this manager.
			UIPanelManager popupManager = popupPanels.AddComponent<UIPanelManager>();
			foreach( PopupMessagePanel popup in popupPanels.GetComponentsInChildren<PopupMessagePanel>( true ) )
				popup.popupPanelManager = popupManager;
		}

		/// <summary>
		/// Buttons reach their handlers by method name through methodToInvoke. Help is the
		/// exception and calls the PopupManager. The Options and Coupons buttons are also kept on
		/// the panel as objects.
		/// </summary>
		static GameObject MainMenuPanel( GameObject panels, PopupManager popups )
		{
			MainMenuPanel panel = Build.Add<MainMenuPanel>( "MainMenuPanel", panels );
			GameObject go = panel.gameObject;
			panel.txtHeartCounter = Build.Add<TextMesh>( "txtHeartCounter", go );
			panel.txtSirenixHeartCounter = Build.Add<TextMesh>( "txtSirenixHeartCounter", go );
			Build.Button( "btnPlay", go, panel, "OnPlayEvent" );
			Build.Button( "btnShop", go, panel, "OnShopEvent" );
			Build.Button( "btnAchievements", go, panel, "OnAchievementsEvent" );
			panel.objOptionsButton = Build.Button( "btnOptions", go, panel, "OnOptionsEvent" ).gameObject;
			Build.Button( "btnCharity", go, panel, "OnCharityHeartsEvent" );
			panel.objCouponCodeButton = Build.Button( "btnCoupons", go, panel, "OnCouponCodesEvent" ).gameObject;
			Build.Button( "btnHelp", go, popups, "OnHelpEvent" );
			return go;
		}

		/// <summary>
		/// The three row prefabs come from Build.Row. The mode row then gets three star sprites as
		/// children and is passed to Engine.Prefab again with them in place.
		/// </summary>
		static void LevelSelectPanel( GameObject panels )
		{
			LevelSelectPanel panel = Build.Add<LevelSelectPanel>( "LevelSelectPanel", panels );
			GameObject go = panel.gameObject;
			panel.scrollList = Build.Add<UIScrollList>( "ScrollList", go );
			panel.pfbLevelItem = Build.Row<LevelSelector>( "Level" ).gameObject;
			panel.pfbGameModeItem = Build.Row<LevelModeSelector>( "Mode" ).gameObject;
			panel.pfbFairyItem = Build.Row<LevelFairySelector>( "Fairy" ).gameObject;
			panel.pfbGameModeItem.GetComponent<LevelModeSelector>().sprStars = Build.Many<PackedSprite>( "sprStar", 3, panel.pfbGameModeItem );
			Engine.Prefab( panel.pfbGameModeItem );
			panel.LanguageTitle = Build.Add<LangSwitch>( "Title", go );
			// With an empty Variants array, DefaultObject, the txtTitle SpriteText, is the only
			// title object the switch holds.
			panel.LanguageTitle.Variants = new LangSwitch.LangOption[ 0 ];
			panel.LanguageTitle.DefaultObject = Build.Add<SpriteText>( "txtTitle", panel.LanguageTitle.gameObject ).gameObject;
			Build.Button( "btnBack", go, panel, "OnMainMenuEvent" );
		}

		static void ShopPanel( GameObject panels )
		{
			// Pack, ShopLevel and ShopFairy are separate prefabs that share the ShopItem script.
			ShopPanel panel = Build.Add<ShopPanel>( "ShopPanel", panels );
			GameObject go = panel.gameObject;
			panel.txtHeartCounter = Build.Add<TextMesh>( "txtHeartCounter", go );
			panel.scrollList = Build.Add<UIScrollList>( "ScrollList", go );
			panel.pfbCategoryItem = Build.Row<ShopCategory>( "Category" ).gameObject;
			panel.pfbShopPack = Build.Row<ShopItem>( "Pack" ).gameObject;
			panel.pfbShopLevel = Build.Row<ShopItem>( "ShopLevel" ).gameObject;
			panel.pfbShopFairy = Build.Row<ShopItem>( "ShopFairy" ).gameObject;
			panel.pfbShopSpell = Build.Row<ShopSpell>( "Spell" ).gameObject;
			Build.Button( "btnBack", go, panel, "OnMainMenuEvent" );
		}

		static void AchievementsPanel( GameObject panels )
		{
			AchievementsPanel panel = Build.Add<AchievementsPanel>( "AchievementsPanel", panels );
			GameObject go = panel.gameObject;
			panel.btnJewels = Build.Many<UIButton>( "btnJewel", 5, go );
			panel.btnJewelsTransparent = Build.Many<UIButton>( "btnJewelComplete", 5, go );
			for( int i = 0; i < 5; i++ )
			{
				// Jewel i and its completed twin call the same handler: i 0 calls OnJewel01Event
				// and i 4 calls OnJewel05Event.
				panel.btnJewels[ i ].scriptWithMethodToInvoke = panel.btnJewelsTransparent[ i ].scriptWithMethodToInvoke = panel;
				panel.btnJewels[ i ].methodToInvoke = panel.btnJewelsTransparent[ i ].methodToInvoke = "OnJewel0" + ( i + 1 ) + "Event";
			}
			panel.sprJewelsStatus = Build.Many<PackedSprite>( "sprJewelNew", 5, go );
			// Blank makes nothing for an array type, so the jewel arrays set above stay as they
			// are, while the remaining single references are filled.
			Build.Blanks( panel );
			Build.Button( "btnPrevious", go, panel, "OnPreviousLevelEvent" );
			Build.Button( "btnNext", go, panel, "OnNextLevelEvent" );
			Build.Button( "btnBack", go, panel, "OnMainMenuEvent" );
		}

		/// <summary>A popup on a panel of its own, its message labels and buttons made; the named
		/// fields stay empty. OK, Cancel and No call the popup's handlers.</summary>
		static T Popup<T>( string name, GameObject popupPanels, params string[] leaveEmpty ) where T : PopupMessagePanel
		{
			// Each popup sits on its own Panel object under the popup manager: MessageOk, for
			// example, sits under PanelMessageOk.
			T popup = Build.Add<T>( name, Build.Obj( "Panel" + name, popupPanels ) );
			GameObject go = popup.gameObject;
			popup.textWidthLimit = 40;
			// A button is made only when its field name is missing from leaveEmpty. The same list
			// then keeps Blanks away from the fields it names.
			if( System.Array.IndexOf( leaveEmpty, "btnOK" ) < 0 ) popup.btnOK = Build.Button( "btnOK", go, popup, "OnOkEvent" );
			if( System.Array.IndexOf( leaveEmpty, "btnCancel" ) < 0 ) popup.btnCancel = Build.Button( "btnCancel", go, popup, "OnCancelEvent" );
			if( System.Array.IndexOf( leaveEmpty, "btnNo" ) < 0 ) popup.btnNo = Build.Button( "btnNo", go, popup, "OnNoEvent" );
			Build.Blanks( popup, leaveEmpty );
			return popup;
		}

		static PopupAchievements AchievementsPopup( GameObject popupPanels )
		{
			// achievementBars is kept from Blanks and filled here with three bars, and each bar is
			// then blank-filled on its own.
			PopupAchievements popup = Popup<PopupAchievements>( "Achievements", popupPanels, "btnCancel", "btnNo", "achievementBars" );
			popup.achievementBars = Build.Many<PopupAchievementBar>( "Achievement", 3, popup.gameObject );
			foreach( PopupAchievementBar bar in popup.achievementBars ) Build.Blanks( bar );
			return popup;
		}

		static PopupCharityHearts CharityPopup( GameObject popupPanels )
		{
			PopupCharityHearts popup = Popup<PopupCharityHearts>( "CharityHearts", popupPanels, "btnCancel", "btnNo" );
			// These URL buttons are children of the popup with no field on it, reached only
			// through their method names.
			Build.Button( "btnCharityURL", popup.gameObject, popup, "OnCharityURLEvent" );
			Build.Button( "btnClubURL", popup.gameObject, popup, "OnPlayGaltelorClubEvent" );
			return popup;
		}

		static PopupCouponCodes CouponPopup( GameObject popupPanels )
		{
			PopupCouponCodes popup = Popup<PopupCouponCodes>( "CouponCodes", popupPanels, "btnCancel", "btnNo", "txtfieldEnterCode" );
			// The text field goes through Build.Button because UITextField is an
			// AutoSpriteControlBase. OnTextfieldCommitEvent becomes its method to invoke.
			popup.txtfieldEnterCode = Build.Button<UITextField>( "txtfieldEnterCode", popup.gameObject, popup, "OnTextfieldCommitEvent" );
			Build.Button( "btnSubmit", popup.gameObject, popup, "OnSubmitCodeEvent" );
			return popup;
		}

		static PopupOptions OptionsPopup( GameObject popupPanels )
		{
			// Each field set by hand below is listed here so that Blanks, which runs inside Popup
			// first, makes no stray placeholder for it. Without the list, the pfb fields would
			// also get blank effect prefabs.
			PopupOptions popup = Popup<PopupOptions>( "Options", popupPanels, "btnCancel", "btnNo", "tglMusicOnOff", "tglSoundOnOff", "btnRestorePurchases", "pfbListItem", "pfbListItemLogoEMS", "pfbListItemLogoTSU" );
			GameObject go = popup.gameObject;
			popup.tglMusicOnOff = Build.Button<UIStateToggleBtn>( "tglMusicOnOff", go, popup, "OnMusicOnOffEvent" );
			popup.tglSoundOnOff = Build.Button<UIStateToggleBtn>( "tglSoundOnOff", go, popup, "OnSoundOnOffEvent" );
			popup.btnRestorePurchases = Build.Button( "btnRestorePurchases", go, popup, "OnRestorePreviousPurchases" ).gameObject;
			Build.Button( "btnFacebook", go, popup, "OnFacebookEvent" );
			Build.Button( "btnTwitter", go, popup, "OnTwitterEvent" );
			Build.Button( "btnYoutube", go, popup, "OnYoutubeEvent" );
			Build.Button( "btnClub", go, popup, "OnGaltelorClubEvent" );
			// The credit row is a root UIListItem whose spriteText is a SpriteText child. It is
			// then registered with Engine.Prefab.
			UIListItem credit = new GameObject( "Credit" ).AddComponent<UIListItem>();
			credit.spriteText = Build.Add<SpriteText>( "text", credit.gameObject );
			popup.pfbListItem = Engine.Prefab( credit.gameObject );
			// The two logo rows are bare UIListItemContainer prefabs.
			popup.pfbListItemLogoTSU = Engine.Prefab( Build.Add<UIListItemContainer>( "LogoTSU" ).gameObject );
			popup.pfbListItemLogoEMS = Engine.Prefab( Build.Add<UIListItemContainer>( "LogoEMS" ).gameObject );
			return popup;
		}
	}
}
