/*
 * Shows a user thumbnail with a truncated name label beneath it, and fetches the user's picture
 * only while the thumbnail's combined y (parent plus own) lies between zero and maxBorder. Update
 * checks this every frame, calling loadPicture or unloadPicture; isCreating keeps either from
 * repeating its work. The picture arrives later through the shared loader's event.
 */
using UnityEngine;

public class ThumbnailElement : Element2D
{
	string originalUrl;
	public string userName;
	bool isCreating;
	int maxBorder;
	
	public ThumbnailElement(string url, string name, int border)
	{
		originalUrl = url;
		userName = name;
		maxBorder = border;
	}

	public void loadPicture()
	{
		// Update calls this every frame while in range, so the flag limits the work to once per
		// visible stretch.
		if(isCreating)
			return;
		texture = GRPCore.Instance.textureLoader["Ava_inlog"];
		isCreating = true;
		
		int width = 0;
		int height = 0;
		string s = userName;
		// Names over six characters are cut, e.g. "Alexandra" becomes "Alexan...".
		if(s.Length > 6)
		{
			s = s.Substring(0, 6);
			s +="...";
		}
		Texture2D label = GRPCore.Instance.textureUtility.TextToTexture2D(s, out width, out height, ColorHelper.HexToColor("0x003145"), LCFontSize._22, LCFont.Noa, -1, true, true, false);
		
		Element2D label2 = new Element2D();
		// Centres the label horizontally, two units below the thumbnail's bottom edge.
		label2.InitElement2D(new Vector2(base.width/2f - width/2, base.height + 2f), label);
		base.addChild(label2);

		if(originalUrl != string.Empty)
		{
			GRPCore.Instance.socialNetworkingManager.pictureLoader.LoadPicture(originalUrl);
			GRPCore.Instance.socialNetworkingManager.pictureLoader.onPictureLoaded += new PictureLoadedHandler(onPictureLoaded);	
		}
	}
	
	void onPictureLoaded(Texture2D loadedPicture, string url)
	{
		// Every subscribed thumbnail receives each load, so other users' urls are ignored.
		if(url != originalUrl)
			return;
		
		if(loadedPicture.isBogus())
		{
			loadedPicture = MainMenuGigyaHelper.Instance.defaultFacebook;
		}
		
		texture = loadedPicture;
		
		Element2D border = new Element2D();
		border.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["avatar_gift_bg"]);
		// Makes the border a square as wide as the thumbnail.
		border.width = border.height = width;
		base.addChild(border);
		border.nameID = nameID;
		
		GRPCore.Instance.socialNetworkingManager.pictureLoader.onPictureLoaded -= new PictureLoadedHandler(onPictureLoaded);	
	}
	
	public override void Update ()
	{
		base.Update ();
		
		if(parent.y + y >= 0 && parent.y + y < maxBorder)
			loadPicture();
		else
			unloadPicture();
	}
	
	void unloadPicture()
	{
		if(isCreating == true)
		{
			isCreating = false;
			removeAllChildren(false);
			GRPCore.Instance.socialNetworkingManager.pictureLoader.onPictureLoaded -= new PictureLoadedHandler(onPictureLoaded);
		}
	}
}
