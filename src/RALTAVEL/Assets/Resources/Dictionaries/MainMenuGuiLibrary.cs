/*
 * Returns main menu, login, achievement and credits textures by looking up a fixed key in the
 * TextureResourceLoader passed to the constructor. Nothing is cached and no image suffix is
 * applied, so every read asks the loader again with an unchanging key.
 */
using UnityEngine;

public class MainMenuGuiLibrary
{
	private TextureResourceLoader textureLibrary;
	
	/// <summary>
	/// Unlike InterfaceGUILibrary, this takes the loader from the caller instead of searching the
	/// scene. If null is passed, the failure is deferred to the first property read, which throws
	/// NullReferenceException.
	/// </summary>
	public MainMenuGuiLibrary(TextureResourceLoader textureLibrary)
	{
		this.textureLibrary = textureLibrary;
	}
	

	
	public Texture2D choice_background_top{get{return textureLibrary["choice_background_top"]; }}
	public Texture2D choice_background_body{get{return textureLibrary["choice_background_body"]; }}
	public Texture2D choice_background_bottom { get { return textureLibrary["choice_background_bottom"]; } }
	
	public Texture2D choice_btn_confirm{get{return textureLibrary["choice_btn_confirm"]; }}
	public Texture2D choice_btn_deny{get{return textureLibrary["choice_btn_deny"]; }}




	public Texture2D raltavel_logo { get { return textureLibrary["raltavel_logo"]; } }
	

	//Main, Login, login no bar
	public Texture2D login_btn	{ get { return textureLibrary["RALTAVEL_Screen_01_FbButton_off"]; } }
	/// <summary>
	/// logout_btn reads the avatar background key rather than a button key.
	/// </summary>
	public Texture2D logout_btn { get { return textureLibrary["RALTAVEL_Screen_avatar_background"]; } }
	
	//Keep informed - partner choice
	public Texture2D keep_informed_dot 
	{ 
		// keep_informed_dot reads the _on key and keep_informed reads the _off key, giving the
		// pair one image per state.
		get 
		{ 
			return textureLibrary["RALTAVEL_Screen_02_KeepButton_on"]; 
		} 
	}
	public Texture2D keep_informed 
	{ 
		get 
		{ 
			return textureLibrary["RALTAVEL_Screen_02_KeepButton_off"]; 
		} 
	}
	public Texture2D continue_but	{ get { return textureLibrary["RALTAVEL_Screen_02_ContinueButton_Off"]; } }
	
	// Login screen background

    
	public Texture2D loginscreen_background	{ get { return textureLibrary["RALTAVEL_Screen_01-02_Bg"]; } }
	
	//Loginscreen
	public Texture2D loginscreen_mainscreen	{ get { return textureLibrary["RALTAVEL_Screen_01_AAdventure_Bg"]; } }
	public Texture2D start_btn	{ get { return textureLibrary["RALTAVEL_Screen_01_StartButton_off"]; } }
	public Texture2D privacy_but	{ get { return textureLibrary["RALTAVEL_Screen_02_PrivacyButton_off"]; } }
	public Texture2D facebookDefaultPicture { get { return textureLibrary["Ava_inlog"]; } }
    
    // Achievements
    public Texture2D tempAchievement { get { return textureLibrary["Badge_737"]; } }
    public Texture2D tempAchievement2 { get { return textureLibrary["Badge_Connexion"]; } }
    /// <summary>
    /// The two fade keys are spelled differently at the end and must be used exactly as written.
    /// </summary>
    public Texture2D badgeFadeLeft { get { return textureLibrary["RALTAVEL_badge_fade_links"]; } }
    public Texture2D badgeFadeRight { get { return textureLibrary["RALTAVEL_badge_fade_right"]; } }
	
	//Home
	public Texture2D playMovie { get { return textureLibrary["play_intro_btn"]; } }

	//Credits
	public Texture2D creditsLogoLC  { get { return textureLibrary["credits_logo_LC"]; } }
	/// <summary>
	/// Each credits property maps to one fixed key. The logo keys differ only in their last
	/// segment.
	/// </summary>
	public Texture2D creditsLogoMV  { get { return textureLibrary["credits_logo_MV"]; } }
	public Texture2D creditsLogoWLYW  { get { return textureLibrary["credits_logo_WLYW"]; } }
	public Texture2D creditsBackBtn  { get { return textureLibrary["RALTAVEL_credits_backbutton"]; } }
	public Texture2D creditsBtn  { get { return textureLibrary["RALTAVEL_credits_creditsbutton"]; } }
	
}
