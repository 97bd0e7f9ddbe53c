using UnityEngine;

/// <summary>
/// 	Handles all preloader images just in time.
/// </summary>
public class PreloaderGuiLibrary : JITResourceLoader {
	public Texture2D this[string Key]{
		get {
			return (Texture2D)GetAssetByKey(Key, true);
		}
	}
	
	/******************************
	 *		Beta Testing Hub	  *
	 *****************************/
	
	/// <summary>
	/// 	Gets the background for the beta testing hub
	/// </summary>
	/// <value>
	/// 	The texture for the beta testing hub background
	/// </value>
	public Texture2D beta_bg { get { return this["beta_testing_hub"]; } }
	
	/// <summary>
	/// 	Gets the beta bug button.
	/// </summary>
	/// <value>
	/// 	The beta bug button.
	/// </value>
	public Texture2D beta_btn_bug { get { return this["btn_bug"]; } }
	
	/// <summary>
	/// 	Gets the beta feedback button.
	/// </summary>
	/// <value>
	/// 	The beta feedback button.
	/// </value>
	public Texture2D beta_btn_feedback { get { return this["btn_feedback"]; } }
	
	/******************************
	 *			Choice mode		  *
	 *****************************/
	/// <summary>
	/// 	Gets the choice free btn.
	/// </summary>
	/// <value>
	/// 	The choice freetrial btn.
	/// </value>
	public Texture2D choice_btn_free { get { return this["RALTAVEL_advancedmode_btn"]; } }
	
	/// <summary>
	/// 	Gets the choice story btn.
	/// </summary>
	/// <value>
	/// 	The choice story btn.
	/// </value>
	public Texture2D choice_btn_story { get { return this["RALTAVEL_storymode_btn"]; } }
	
	/// <summary>
	/// 	Gets the choice background top.
	/// </summary>
	/// <value>
	/// 	The choice background top.
	/// </value>
	public Texture2D choice_background_top { get { return this["choice_background_top"]; } }
	
	/// <summary>
	/// 	Gets the choice background body.
	/// </summary>
	/// <value>
	/// 	The choice background body.
	/// </value>
	public Texture2D choice_background_body { get { return this["choice_background_body"]; } }
	
	/// <summary>
	/// 	Gets the choice background bottom.
	/// </summary>
	/// <value>
	/// 	The choice background bottom.
	/// </value>
	public Texture2D choice_background_bottom { get { return this["choice_background_bottom"]; } }
	
	/// <summary>
	/// 	Gets the choice btn confirm.
	/// </summary>
	/// <value>
	/// 	The choice btn confirm.
	/// </value>
	public Texture2D choice_btn_confirm { get { return this["choice_btn_confirm"]; } }
	
	/// <summary>
	/// 	Gets the choice btn deny.
	/// </summary>
	/// <value>
	/// 	The choice btn deny.
	/// </value>
	public Texture2D choice_btn_deny { get { return this["choice_btn_deny"]; } }
	
	/// <summary>
	/// 	Gets the logo.
	/// </summary>
	/// <value>
	/// 	The logo.
	/// </value>
	public Texture2D raltavel_logo { get { return this["raltavel_logo"]; } }
	
	/******************************
	 *		Facebook login		  *
	 *****************************/
	
	/// <summary>
	/// 	Gets the login button.
	/// </summary>
	/// <value>
	/// 	The login button.
	/// </value>
	public Texture2D login_btn { get { return this["RALTAVEL_Screen_01_FbButton_off"]; } }

	/// <summary>
	/// 	Gets the logout button.
	/// </summary>
	/// <value>
	/// 	The logout button that will be drawn behind the equipment button.
	/// </value>
	public Texture2D logout_btn { get { return this["RALTAVEL_Screen_avatar_background"]; } }

	/// <summary>
	/// 	Gets the dot for the keep informed toggle
	/// </summary>
	/// <value>
	/// 	The keep informed toggle
	/// </value>
	public Texture2D keep_informed_dot { get { return this["RALTAVEL_Screen_02_KeepButton_on"]; } }

	/// <summary>
	/// 	Gets the background for the keep informed toggle
	/// </summary>
	/// <value>
	/// 	The keep informed toggle's background
	/// </value>
	public Texture2D keep_informed { get { return this["RALTAVEL_Screen_02_KeepButton_off"]; } }


	public Texture2D continue_but{ get { return this["RALTAVEL_Screen_02_ContinueButton_Off"]; } }
	
	public Texture2D loginscreen_background{ get { return this["RALTAVEL_Screen_01-02_Bg"]; } }
	public Texture2D loginscreen_mainscreen{ get { return this["RALTAVEL_Screen_01_AAdventure_Bg"]; } }
	public Texture2D start_btn{ get { return this["RALTAVEL_Screen_01_StartButton_off"]; } }
	public Texture2D privacy_but{ get { return this["RALTAVEL_Screen_02_PrivacyButton_off"]; } }
	
	/// <summary>
	/// 	Gets the default avatar, which will be used when not logged in.
	/// </summary>
	/// <value>
	/// 	The default avatar.
	/// </value>
	public Texture2D facebookDefaultPicture { get { return this["Ava_inlog"]; } }

	/// <summary>
	/// 	Gets the temporary achievement.
	/// </summary>
	/// <value>
	/// 	The temporary achievement.
	/// </value>
	public Texture2D tempAchievement{ get { return this["Badge_737"]; } }
	public Texture2D tempAchievement2{ get { return this["Badge_Connexion"]; } }
	
	/******************************
	 *	Main menu / Achievements  *
	 *****************************/
	/// <summary>
	/// Gets the badge background for the achievements
	/// </summary>
	/// <value>
	/// The achievement's background
	/// </value>
	public Texture2D badgeFadeLeft{ get { return this["RALTAVEL_badge_fade_links"]; } }
	public Texture2D badgeFadeRight{ get { return this["RALTAVEL_badge_fade_right"]; } }
	
	// movie button
	public Texture2D playMovie{ get { return this["play_intro_btn"]; } }
	
	// credits
	public Texture2D creditsLogoLC{ get { return this["credits_logo_LC"]; } }
	public Texture2D creditsLogoMV{ get { return this["credits_logo_MV"]; } }
	public Texture2D creditsLogoDALDENEX{ get { return this["credits_logo_DALDENEX"]; } }
	public Texture2D creditsBackBtn{ get { return this["RALTAVEL_credits_backbutton"]; } }
	public Texture2D creditsBtn{ get { return this["RALTAVEL_credits_creditsbutton"]; } }
	
	// loading indicator
	public Texture2D loadingIndicator{ get { return this["raltavel_loader_circle"]; } }

	/// <summary>
	/// Gets one of the loading pictures.
	/// </summary>
	/// <returns>One of the loading screens, picked at random.</returns>
	public Texture2D GetRandomLoadingPicture() {
		// we have 3 loading screens
		string[] names = new string[3] {
			"raltavel_Loading_ingame_02",
			"raltavel_Loading_ingame_02",
			"raltavel_Loading_ingame_02"
		};
		
		names.Shuffle();
		return this[names[0]];
	}
}
