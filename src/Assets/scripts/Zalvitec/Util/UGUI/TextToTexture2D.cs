using UnityEngine;
using System.Xml;
using System.Collections.Generic;


/// <summary>
/// A struct containing the pixel color and position of a character
/// </summary>
public struct CharPixelBuffer
{
	public Color[] buff;
	public Color32[] buff32; 
	public int w, h, x, y;
	public int advance;
}


/// <summary>
/// Convert a normal string into uber fast string ready to be used as a texture
/// </summary>
public class TextToTexture2D : MonoBehaviour 
{
    [SerializeField]
    public string BitmapResourcesPath = "BitmapFonts/bitmaps/"; // Path to the bitmaps
    
    [SerializeField]
    public string XmlResourcesPath = "BitmapFonts/xml/";       // Path to the xml-file

    [SerializeField]
    public List<FontMapData> fontMapData = new List<FontMapData>();  // All fontype variations and sizes

	
	/// <summary>
	/// Builds each font's resource name from its font and size, loads the bitmap and glyph table,
	/// and precomputes every glyph's pixels as both Color and Color32. Changes to item persist
	/// because FontMapData is a reference type, as the null check in TextToPixelBuffers shows.
	/// </summary>
	void Awake()
	{
		// Run all the xml-files trough and load bitmaps
		for (int i = 0; i < fontMapData.Count; i++) 
		{
			FontMapData item = fontMapData[i];
			
			item.fontMapName = item.font.ToString() + item.fontSize.ToString();
			
			// The texture must be loaded before cacheTextureInfo reads its pixels. pixelBuffers
			// and pixelBuffers32 must already exist, because only charInfo is created there.
			item.fontTexture = Resources.Load(BitmapResourcesPath + item.fontMapName) as Texture2D;
			
			// Cache xml, store pixels
			cacheTextureInfo(XmlResourcesPath + item.fontMapName, ref item.charInfo, item.fontTexture, ref item.pixelBuffers);
			
			// Calculate the tallest char
			foreach( KeyValuePair<int, CharInfo> obj in item.charInfo ) 
			{
				// The extra pixel leaves a one-row gap. This height is the step added for an empty
				// line in TextToPixelBuffers.
				item.charMaxHeight = Mathf.Max(item.charMaxHeight, obj.Value.h+1);
			}
			
			// Cache color32 pixels
			foreach( KeyValuePair<int, Color[]> obj in item.pixelBuffers ) 
			{
				item.pixelBuffers32.Add(obj.Key, colorToColor32(obj.Value));
			}
		}
	}

	/// <summary>
	/// Converts Color[] to Color32[]
	/// </summary>
	private Color32[] colorToColor32(Color[] buff)
	{
		int len = buff.Length;
		Color32[] buff32 = new Color32[len];
		
		int currentPixel = len;
		float f = 255f;
		while( --currentPixel > -1 )
		{
			Color c = buff[currentPixel];
			// The cast truncates, so 1.0 gives 255 but 0.5 gives 127, not 128. Channels are
			// expected to lie within 0..1.
			buff32[currentPixel] = new Color32( 
				(byte)(c.r * f), 
				(byte)(c.g * f), 
				(byte)(c.b * f), 
				(byte)(c.a * f) );
		}
		return buff32;
	}

	/// <summary>
	/// Cache all characters from bitmapfont in a xml-file in
	/// a in-class-memory-direct-access
	/// </summary> 
	private void cacheTextureInfo(string xmlFileName, ref Dictionary< int, CharInfo > characterInfo, Texture2D srcTexture, ref Dictionary< int, Color[] > pixelsToCache )
	{
		// Expects a "font/chars" element whose children carry id, x, y, width, height, xoffset,
		// yoffset and xadvance. Other attributes are ignored, and a duplicate id makes Add throw.
		TextAsset txtAsset = Resources.Load( xmlFileName ) as TextAsset;
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml( txtAsset.text);
		
		// Get the font data
		XmlNodeList fontData = xmlDoc.SelectNodes( "font/chars" );
		XmlNode infoNode = fontData[0];

		// Get each CharInfo
		characterInfo = new Dictionary< int, CharInfo >();
		foreach ( XmlNode node in infoNode )
		{
			CharInfo ci = new CharInfo();
			foreach( XmlAttribute attribute in node.Attributes )
			{
				if( attribute.Name == "id" ) ci.id = int.Parse( attribute.Value );
				else if( attribute.Name == "x" )       ci.x = int.Parse( attribute.Value );
				else if( attribute.Name == "y" )       ci.y = int.Parse( attribute.Value );
				else if( attribute.Name == "width" )   ci.w = int.Parse( attribute.Value );
				else if( attribute.Name == "height" )  ci.h = int.Parse( attribute.Value );
				else if( attribute.Name == "xoffset" )  ci.xoffset = int.Parse( attribute.Value );
				else if( attribute.Name == "yoffset" )  ci.yoffset = int.Parse( attribute.Value );
				else if( attribute.Name == "xadvance" )  ci.xadvance = int.Parse( attribute.Value );
			}
			characterInfo.Add( ci.id, ci );
		}
		
		// Cache all pixels
		foreach( KeyValuePair<int, CharInfo> obj in characterInfo) 
		{
			int id = obj.Key;
			CharInfo ci = obj.Value;
			
			int w = ci.w;
			int h = ci.h;
			int x = ci.x;
			// The XML measures y down from the top edge, while GetPixels counts up from the
			// bottom. With a 256-pixel-high texture, y=10 and h=20, reading starts at row 226.
			int y = (int)((float)srcTexture.height - ci.y - h);
			
			pixelsToCache[id] = srcTexture.GetPixels(x, y, w, h);
		}
	}

    /// <summary>
    /// Converts a text in color and font size/type to a texture, whithout the possibility of
    /// retriving data about which size the texture was
    /// </summary>
	public Texture2D MakeTexture (string text, Color color, LCFontSize fontSize = LCFontSize._24, LCFont font = LCFont.Noa, int wordWrapWidth = -1)
	{
		int finalWidth, finalHeight;
		return MakeTexture (text, out finalWidth, out finalHeight, color, fontSize, font, wordWrapWidth);
	}


    /// <summary>
    /// Converts a text in color and font size/type to a texture and
    /// the method provides the user with information about the texture size
    /// </summary>
	public Texture2D MakeTexture (string text, out int finalWidth, out int finalHeight, Color color, LCFontSize fontSize = LCFontSize._24, LCFont font = LCFont.Noa, int wordWrapWidth = -1)
	{
		finalWidth = 0; finalHeight = 0;
		
		// Don't turn anything if theres no text
		if (text == null || text == string.Empty) return null;
		
		// Turn the text into pixel buffers, contataining all the characters
		CharPixelBuffer[] cpbs = TextToPixelBuffers (text, out finalWidth, out finalHeight, fontSize, font, wordWrapWidth);
		
		// Dont make a texture if no pixels were received
		if(cpbs == null || cpbs.Length == 0) return null;
		
		// Get a texture and customize it
		int tempFinalWidth  = MathHelper.MakePowerOfTwo(finalWidth, true);
		int tempFinalHeight = MathHelper.MakePowerOfTwo(finalHeight, true);
		Texture2D tex = new Texture2D (tempFinalWidth,tempFinalHeight, TextureFormat.RGBA32 , false); 
		// Fills every pixel with all-zero Color32, which is transparent black, so areas no glyph
		// covers stay transparent.
		tex.SetPixels32 (new Color32 [tempFinalWidth*tempFinalHeight]);
		tex.anisoLevel  = 0;
		// Point filtering and clamping keep glyph edges from blending with neighbouring or
		// wrapped-around pixels.
		tex.filterMode  = FilterMode.Point;
		tex.wrapMode    = TextureWrapMode.Clamp;
		
		// Write the character pixel buffers to the texture
		foreach (CharPixelBuffer cpb in cpbs)
		{
			// White reuses the cached glyph buffer as is; any other colour gets a recoloured copy,
			// so the cache is never altered. Layout y counts down from the top and texture rows
			// count up, hence tempFinalHeight - y - h.
			Color[] pixels = color == Color.white ? cpb.buff : ColorizePixelBuffer(cpb.buff, color);
			
			// To take down the risk of wrong information being sent, lets make sure the pixel informations stays inside the actual texture
			tex.SetPixels (Mathf.Clamp(cpb.x, 0, tempFinalWidth), // x
			               Mathf.Clamp( tempFinalHeight - cpb.y - cpb.h, 0, tempFinalHeight), // y
			               cpb.w, // width
			               cpb.h, // height
			               pixels);
		}
		
		// Apply changes
		tex.Apply();
		
		return tex;
	}


    /// <summary>
    /// Converts a textstring to pixelbuffers
    /// </summary>
	public CharPixelBuffer[] TextToPixelBuffers (string text, out int finalWidth, out int finalHeight, LCFontSize fontSize = LCFontSize._24, LCFont font = LCFont.Noa, int wordWrapWidth = -1)
	{
		// Sized for one buffer per character as an upper bound, then trimmed to the glyphs
		// actually placed.
		CharPixelBuffer[] pbs = new CharPixelBuffer[text.Length];
		finalWidth = 0;
		finalHeight = 0;
		
		// Get the correct font data to map from
		FontMapData mapData = fontMapData.Find (item => item.font == font && item.fontSize == fontSize);
		
		if(mapData == null)
		{
			Debug.LogError("The fontmap-data you are looking for does not exits! " + font.ToString() +": " + fontSize.ToString());
			return null;
		}
		
		// currentPixel is the pen x on the current line and currentHeight is that line's top.
		// totalPixels must rise on every path, because the word-wrap lookahead uses it as the
		// index of c in text.
		int currentPixel = 0;
		int totalPixels = 0;
		int pb = 0; // Pixel buffer number
		int currentHeight = 0;
		bool skippedSpace = false;
		
		
		// Only make textures of what we need!
		foreach(char c in text)
		{
			int i = (int)c;
			
			// Simple word wrap, check the next char x, and see if it goes too far
			if (wordWrapWidth != -1)
			{
				// Adds the xadvance of the characters after c, up to the next space, line break or
				// end of text, to the pen position. If the sum passes wordWrapWidth, a new line
				// starts at c. At a space this moves the following word down, and the space is
				// then dropped as a line start.
				int curWidth = currentPixel;
				for(int j = (totalPixels + 1); j <= text.Length; j++)
				{
					char cJ = j < text.Length ? text[j] : ' ';
					
					// End of work wrap
					if(cJ == ' ' || cJ == '\n' || cJ == '\r')
					{
						if(mapData.charInfo.ContainsKey(cJ) && curWidth > wordWrapWidth) // [AM-FIX-2860]
						{
							currentHeight = finalHeight;
							currentPixel = 0;
						}
						
						break;
					}
					
					CharInfo charInfoTemp = mapData.charInfo[cJ];
					curWidth += charInfoTemp.xadvance;
				}
			}
			
			if(i == '\n' || i == '\r')
			{
				// A first line break moves below the deepest glyph so far. A second one in a row
				// adds charMaxHeight for an empty line, and further ones give that same height
				// because finalHeight is unchanged.
				if(skippedSpace)
				{
					// When we skipped the space we do not want to add extra height,
					// start at the pixel that is already set
					currentPixel = 0;
					currentHeight = finalHeight + mapData.charMaxHeight;
				}
				else 
				{
					currentHeight = finalHeight;
					currentPixel = 0;
					skippedSpace = true;
				}
				
				totalPixels++;
				continue;
			}
			
			// Avoid unly needed spaces
			if(currentPixel == 0 && i == ' ') { skippedSpace = false; totalPixels++; continue; }
			// Spaces at a line start were dropped above without a buffer. Any other character ends
			// a run of line breaks.
			skippedSpace = false;
			
			// Characters missing from the map are logged and take no space.
			if(mapData.charInfo.ContainsKey(i))
			{
				CharInfo c_i       = mapData.charInfo[i];
				// xoffset shifts only this glyph; the pen still moves by xadvance.
				int tempCurrentPixel = currentPixel + c_i.xoffset;
				
				CharPixelBuffer cpb = new CharPixelBuffer
				{
					buff   = mapData.pixelBuffers[i],
					buff32 = mapData.pixelBuffers32[i],
					x = tempCurrentPixel,
					y = currentHeight,
					w = c_i.w,
					h = c_i.h
				};
				
				// Get the final texture width and height
				finalWidth  = Mathf.Max(finalWidth,  tempCurrentPixel + c_i.w);
				// finalHeight tracks the lowest glyph bottom, which line breaks use as the next
				// line's top.
				finalHeight = Mathf.Max(finalHeight, currentHeight + c_i.h);
				
				// Set the character pixel buffer to the array we will return
				pbs[pb] = cpb;
				
				// Increase the total start position of the next character
				currentPixel += c_i.xadvance;
				pb++;
			}
			else
			{
				// The character wasn't in the map, so something went wrong...
				Debug.LogError("Missing Key: " + fontSize + ", " + font.ToString());
			}
			
			totalPixels++;
		}
		
		// Return an array of character pixel buffers
		System.Array.Resize(ref pbs, pb);
		return pbs;
	} // TextToPixelBuffers
    
    // Colorize hvid tekst
    public Color[] ColorizePixelBuffer (Color[] pixels, Color color)
    {
        // A null buffer is returned unchanged.
        if(pixels == null)
            return pixels;

		Color[] newPixels = new Color[pixels.Length];
		System.Array.Copy(pixels, newPixels, pixels.Length);
        
        float r = color.r,
        g = color.g,
        b = color.b,
        a = color.a;
        
        int len = newPixels.Length;
        while (--len > -1)
        { 
        	// Replaces RGB and scales the pixel's alpha by color.a; for example, alpha 0.5 with
        	// color.a 0.8 gives 0.4.
        	newPixels[len] = new Color(r,g,b, newPixels[len].a * a);
        }
        
        return newPixels;
    }
}
