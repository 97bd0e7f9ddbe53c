/*
 * Holds the name id, text, color and optional icon URL for a store button.
 */
using UnityEngine;

public class StoreButtonInfo
{
	//Button behaviour stuff
	public string nameId;

	//Button content
	public string text;
	public Color colorOfButton;
	public string iconUrl;
	
	public StoreButtonInfo(string name, string content, Color color, string icon = "") {
		nameId = name;
		text = content;
		colorOfButton = color;
		iconUrl = icon;
	}
}
