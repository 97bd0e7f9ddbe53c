/*
 * Holds the data for one font at one size. The font and size show in the inspector, while the
 * texture, maximum character height and int-keyed pixel buffers and character info are hidden
 * runtime data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region helper classes
[System.Serializable]
public class FontMapData {
	public LCFont font;
	public LCFontSize fontSize;
	
	[HideInInspector]
	public int charMaxHeight;
	[HideInInspector]
	public string fontMapName;
	[HideInInspector]
	public Texture2D fontTexture;
	[HideInInspector]
	public Dictionary<int, Color[]> pixelBuffers = new Dictionary<int, Color[]>();
	[HideInInspector]
	public Dictionary<int, Color32[]> pixelBuffers32 = new Dictionary<int, Color32[]>();
	[HideInInspector]
	public Dictionary<int, CharInfo> charInfo = new Dictionary<int, CharInfo>();

	/// <summary>
	/// Clears every dictionary and then sets it to null, so a disposed instance can no longer serve
	/// lookups.
	/// </summary>
	public void Dispose() {
		this.fontMapName = string.Empty;
		this.fontTexture = null;

		if(this.pixelBuffers != null) this.pixelBuffers.Clear();
		if(this.pixelBuffers32 != null) this.pixelBuffers32.Clear();
		if(this.charInfo != null) this.charInfo.Clear();

		this.pixelBuffers = null;
		this.pixelBuffers32 = null;
		this.charInfo = null;
	}
}
#endregion
