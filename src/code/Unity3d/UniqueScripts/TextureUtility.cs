/*
 * Composites textures and text labels into one Texture2D canvas, renders text through the shared
 * TextUtility, and caches per-texture Color32 pixel arrays. FlattenTexture collects one pixel
 * buffer per element on the calling thread, rendering text labels first. It then blends them into
 * a canvas-sized array, either inline or on a Loom background thread, and always writes the result
 * into the canvas on the main thread. Read buffers are kept in pixel32Buffers with last-use
 * timestamps, and Update evicts stale ones. Every canvas built by flattening is recorded in
 * newCanvasTracking so it is never cached and can be destroyed later. Bitmap font maps are loaded
 * lazily from Resources for the layout code in TextToPixelBuffers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/**
 * Utility class to handle Textures
 * - Flatten Textures through Threaded work load (smart pixel buffer caching)
 * - Dynamically render text to a texture (Noa, Verdana)
 * - Text rendering shortcuts including text alignment, padding
 * - Calculate texture sizes based on labels
 * - Rendering speed info - how many calls are done every x seconds
 */
public class TextureUtility : UniqueMonoBehaviour
{
	#region definitions
	/// <summary>
	/// Receives the flattened canvas after its pixels have been set, compressed and applied.
	/// </summary>
	public delegate void TextureCompleteEvent( Texture2D result );
	#endregion


	#region members
	/// <summary>
	/// Every 100th text render, the running average render time is published to the debug master.
	/// </summary>
	private const int numberToDisplayStats = 100;
	private int numberRenderedTextTextures = 0;
	/// <summary>
	/// Sum in milliseconds of all measured RenderText calls, divided by numberRenderedTextTextures
	/// to get the average.
	/// </summary>
	private float globalTime = 0.0f;
	/// <summary>
	/// One shared stopwatch; it is only started, stopped and reset inside the lock in
	/// TextToTexture2D, so concurrent renders do not overlap on it.
	/// </summary>
	private Stopwatch stopWatch = new Stopwatch();

	/// <summary>
	/// Turns on the on-screen counter in OnGUI and its reset once per second in Update.
	/// </summary>
	public bool DrawAverageCallsPerSecond = true;
	/// <summary>
	/// Every canvas is created in this format, and ApplyThreadedFlattendTexture refuses any canvas
	/// whose format differs from it.
	/// </summary>
	public TextureFormat TextureFormat = TextureFormat.RGBA32;
	/// <summary>
	/// A cached pixel buffer not requested for longer than this many seconds is dropped at the next
	/// eviction pass.
	/// </summary>
	public float AutoDisposeThresholdSeconds = 10.0f;
	/// <summary>
	/// Eviction runs on frames whose frameCount is a multiple of this value.
	/// </summary>
	public int AutoDisposeIntervalFrames = 500;
	public FilterMode canvasFilterMode = FilterMode.Point;
	public Color32 canvasDefaultColor = new Color32(0x00, 0x00, 0x00, 0x00);
	public int canvasAnisotropicLevel = 1;

	/// <summary>
	/// Counts canvases applied since the last reset; Update sets it back to zero once more than a
	/// second has passed.
	/// </summary>
	private int callsPerSecondCount = 0;
	private float callsPerSecondTime = 0.0f;
	/// <summary>
	/// Cache of GetPixels32 results keyed by the texture's instance id; pixel32BufferTimestamps
	/// holds the last access time for the same keys.
	/// </summary>
	private Dictionary<int, Color32[]> pixel32Buffers = new Dictionary<int, Color32[]>();
	private Dictionary<int, float> pixel32BufferTimestamps = new Dictionary<int, float>();
	/// <summary>
	/// Canvases created by flattening; GetPixels32 never caches them, and TryDestroySafely and
	/// DestroyAllAliveTextures destroy them.
	/// </summary>
	private List<Texture2D> newCanvasTracking = new List<Texture2D>();


	#region cached font textures info
	/// <summary>
	/// Font assets are loaded from these folders under the name of the font enum followed by the
	/// size enum.
	/// </summary>
	public string BitmapResourcesPath = "BitmapFonts/bitmaps/";
	public string XmlResourcesPath = "BitmapFonts/xml/";

	/// <summary>
	/// One entry per font and size pair, built on first use in TextToPixelBuffers and disposed in
	/// ClearCachedFontMaps.
	/// </summary>
	[HideInInspector]
	private List<FontMapData> fontMapData = new List<FontMapData>();
	#endregion


	#region Text2Flat Render Font Settings
	[SerializeField]
	private UnityEngine.Font NoaFont;
	[SerializeField]
	private UnityEngine.Font VerdanaFont;

	/// <summary>
	/// Passed through to TextUtility.RenderText on every text render.
	/// </summary>
	[SerializeField]
	private int renderSamples = 2;
	#endregion
	#endregion


	#region public helper methods
	/// <summary>
	/// Synchronous variant: when called on the main thread, the returned canvas already holds the
	/// blended pixels.
	/// </summary>
	public Texture2D FlattenTexture( int canvasWidth, int canvasHeight, FlattenTextureData[] elements, bool cacheColorBuffers = true, bool onlyPOT = false, bool makeNoLongerReadable = true )
	{
		return FlattenTexture( canvasWidth, canvasHeight, elements, cacheColorBuffers, onlyPOT, makeNoLongerReadable, null );
	}

	/// <summary>
	/// Returns the empty canvas at once; its pixels are filled later, when onCompleteCallback
	/// receives the same texture.
	/// </summary>
	public Texture2D FlattenTextureThreaded( TextureCompleteEvent onCompleteCallback, int canvasWidth, int canvasHeight, FlattenTextureData[] elements, bool cacheColorBuffers = true, bool onlyPOT = false, bool makeNoLongerReadable = true )
	{
		return FlattenTexture( canvasWidth, canvasHeight, elements, cacheColorBuffers, onlyPOT, makeNoLongerReadable, onCompleteCallback );
	}

	private Texture2D FlattenTexture( int canvasWidth, int canvasHeight, FlattenTextureData[] elements, bool cacheColorBuffers, bool onlyPOT, bool makeNoLongerReadable, TextureCompleteEvent onCompleteCallback )
	{
		// Nothing to draw: no canvas is created and the caller gets null.
		if ( elements == null || elements.Length == 0 )
			return null;

		if ( onlyPOT )
		{
			// Only the canvas is resized; element positions and sizes are used unchanged.
			canvasWidth = MathHelper.MakePowerOfTwo( canvasWidth, true );
			canvasHeight = MathHelper.MakePowerOfTwo( canvasHeight, true );
		}

		// Created here on the calling thread because the worker only fills a plain array.
		Texture2D final = GetEmptyCanvas( canvasWidth, canvasHeight );

		// Threaded Calc:
		FlattenTextureThreadData threadData = new FlattenTextureThreadData();
		threadData.canvas = final;
		threadData.cacheColorBuffers = cacheColorBuffers;
		threadData.canvasWidth = canvasWidth;
		threadData.canvasHeight = canvasHeight;
		threadData.elements = elements;
		// Parallel to elements; an entry stays null when its element has no texture or its text
		// rendered to nothing.
		threadData.colorBuffers = new Color32[elements.Length][];
		threadData.makeNoLongerReadable = makeNoLongerReadable;
		threadData.onComplete = onCompleteCallback;
		for ( int i = 0; i < elements.Length; i++ )
		{
			if ( elements[i].hasTexture )
			{
				// Labels without a ready texture are rendered now, readable and power-of-two, so
				// their pixels can be read before blending starts. The measured alignment size and
				// the texture size are written back into the element for CalcLabelPosition and
				// BlendPixelBuffers. The temporary texture is then handed to
				// TextUtility.StoreTexture.
				if ( elements[i].needsToRenderText && elements[i].texture == null )
				{
					int alignmentWidth = 0;
					int alignmentHeight = 0;
					Texture2D textTexture = TextToTexture2D( elements[i].labelText, out alignmentWidth, out alignmentHeight, elements[i].labelColor, elements[i].labelFontSize, elements[i].labelFont, elements[i].labelWordWrapWidth, true, false, elements[i].labelCenterAlign, null, true );
					if ( textTexture != null )
					{
						threadData.colorBuffers[i] = textTexture.GetPixels32();
						GRPCore.Instance.textUtility.StoreTexture( textTexture );
						elements[i].alignmentWidth = alignmentWidth;
						elements[i].alignmentHeight = alignmentHeight;
						elements[i].textureWidth = textTexture.width;
						elements[i].textureHeight = textTexture.height;
					}
				}
				else
					threadData.colorBuffers[i] = GetPixels32( elements[i].texture, threadData.cacheColorBuffers );
			}
		}
       
		// With a callback, blending runs on a below-normal-priority Loom thread; without one, it
		// runs inline on this thread.
		if ( threadData.onComplete != null )
			Loom.StartSingleThread( FlattenTextureThreaded, threadData, System.Threading.ThreadPriority.BelowNormal, true );
		else
			FlattenTextureThreaded( threadData );
        

		// In the threaded case this canvas is still empty when returned.
		return final;
	}

	public Texture2D TextToTexture2DThreaded( TextureCompleteEvent onCompleteCallback, string text, Color color, LCFontSize fontSize = LCFontSize._24, LCFont font = LCFont.Noa, int wordWrapWidth = -1, bool onlyPOT = true, bool makeNoLongerReadable = true, bool centerAlign = false )
	{
		int finalWidth, finalHeight;
		return TextToTexture2D( text, out finalWidth, out finalHeight, color, fontSize, font, wordWrapWidth, onlyPOT, makeNoLongerReadable, centerAlign, onCompleteCallback );
	}

	public Texture2D TextToTexture2DThreaded( TextureCompleteEvent onCompleteCallback, string text, out int finalWidth, out int finalHeight, Color color, LCFontSize fontSize = LCFontSize._24, LCFont font = LCFont.Noa, int wordWrapWidth = -1, bool onlyPOT = true, bool makeNoLongerReadable = true, bool centerAlign = false )
	{
		return TextToTexture2D( text, out finalWidth, out finalHeight, color, fontSize, font, wordWrapWidth, onlyPOT, makeNoLongerReadable, centerAlign, onCompleteCallback );
	}

	public Texture2D TextToTexture2D( string text, Color color, LCFontSize fontSize = LCFontSize._24, LCFont font = LCFont.Noa, int wordWrapWidth = -1, bool onlyPOT = true, bool makeNoLongerReadable = true, bool centerAlign = false )
	{
		int finalWidth, finalHeight;
		return TextToTexture2D( text, out finalWidth, out finalHeight, color, fontSize, font, wordWrapWidth, onlyPOT, makeNoLongerReadable, centerAlign );
	}

	public Texture2D TextToTexture2D( string text, out int finalWidth, out int finalHeight, Color color, LCFontSize fontSize = LCFontSize._24, LCFont font = LCFont.Noa, int wordWrapWidth = -1, bool onlyPOT = true, bool makeNoLongerReadable = true, bool centerAlign = false )
	{
		return TextToTexture2D( text, out finalWidth, out finalHeight, color, fontSize, font, wordWrapWidth, onlyPOT, makeNoLongerReadable, centerAlign, null );
	}


	/// <summary>
	/// Null or empty text returns null with both sizes zero. Any font value other than Verdana
	/// falls back to Noa. The lock on the shared TextUtility serializes RenderText across threads
	/// and also guards the stopwatch and the statistic counters below.
	/// </summary>
	Texture2D TextToTexture2D( string text, out int finalWidth, out int finalHeight, Color color, LCFontSize fontSize, LCFont font, int wordWrapWidth, bool onlyPOT, bool makeNoLongerReadable, bool centerAlign, TextureCompleteEvent onCompleteCallback, bool usedForFlattening = false )
	{
		if ( text == null || text == string.Empty )
		{
			finalWidth = 0;
			finalHeight = 0;
			return null;
		}

		Font realFont = NoaFont;
		if ( font == LCFont.Verdana )
		{
			realFont = VerdanaFont;
		}

		TextUtility forSafeAccess = GRPCore.Instance.textUtility;
		lock ( forSafeAccess )
		{
            stopWatch.Start();

			Texture2D final = forSafeAccess.RenderText( text, out finalWidth, out finalHeight, color, realFont, GetRealFontSize( fontSize ), renderSamples, makeNoLongerReadable, onlyPOT, wordWrapWidth, centerAlign, usedForFlattening );

			stopWatch.Stop();
			float elapsedMilliseconds = stopWatch.ElapsedMilliseconds;
			stopWatch.Reset();

			globalTime += elapsedMilliseconds;

			numberRenderedTextTextures++;

			// Example: if the first 100 renders took 2500 ms in total, 2500 / 100 / 1000 publishes
			// 0.025 seconds per render.
			if ( numberRenderedTextTextures % numberToDisplayStats == 0 )
			{
				float temp = globalTime / numberRenderedTextTextures / 1000.0f;
				GRPCore.Instance.debugMaster.averageRenderText = temp;
			}

			return final;
		}
	}

	/// <summary>
	/// Maps the size enum to a pixel size; any value not listed falls back to the enum's underlying
	/// integer.
	/// </summary>
	private int GetRealFontSize( LCFontSize size )
	{
		switch ( size )
		{
			case LCFontSize._16:
				return 16;
			case LCFontSize._18:
				return 18;
			case LCFontSize._20:
				return 20;
			case LCFontSize._22:
				return 22;
			case LCFontSize._24:
				return 24;
			case LCFontSize._32:
				return 32;
			case LCFontSize._40:
				return 40;
			case LCFontSize._48:
				return 48;
			default:
				return (int)size;
		}
	}

	/// <summary>
	/// Drops every cached buffer regardless of age, then by default forces a full blocking
	/// collection so the large arrays are reclaimed at once.
	/// </summary>
	public void ClearCachedPixelBuffers( bool callGC = true )
	{
		if ( pixel32Buffers != null )
			pixel32Buffers.Clear();

		if ( pixel32BufferTimestamps != null )
			pixel32BufferTimestamps.Clear();

		if ( callGC )
			System.GC.Collect( System.GC.MaxGeneration, GCCollectionMode.Forced );
	}
	#endregion


	// overrides
	#region MonoBehaviour Overrides
	void Update()
	{
		// Pressing Space logs which flattened canvases are still alive.
		if ( Input.GetKeyUp( KeyCode.Space ) )
		{
			TrackFlattendTextures();
		}

		if ( DrawAverageCallsPerSecond )
		{
			// Time.realtimeSinceStartup is used, so the reset interval ignores time scaling.
			if ( Time.realtimeSinceStartup - callsPerSecondTime > 1.0f )
			{
				callsPerSecondTime = Time.realtimeSinceStartup;
				callsPerSecondCount = 0;
			}
		}

		// Example with 500: eviction runs on frames 0, 500, 1000 and so on. Keys are gathered
		// first because a Dictionary cannot be changed while it is being enumerated.
		if ( (float)Time.frameCount % AutoDisposeIntervalFrames == 0f )
		{
			float realTime = Time.realtimeSinceStartup;
			List<int> keysToRemove = new List<int>();
			foreach ( KeyValuePair<int, float> watchdog in pixel32BufferTimestamps )
			{
				if ( realTime - watchdog.Value > AutoDisposeThresholdSeconds )
					keysToRemove.Add( watchdog.Key );
			}

			if ( keysToRemove.Count > 0 )
			{
				foreach ( int key in keysToRemove )
				{
					pixel32Buffers.Remove( key );
					pixel32BufferTimestamps.Remove( key );
				}
			}
		}
	}

	/// <summary>
	/// Four bytes per Color32. Example: one cached 256x256 texture gives 65536 * 4 = 262144 bytes.
	/// </summary>
	int CalcBufferedBytes()
	{
		int totalLength = 0;
		foreach ( KeyValuePair<int, Color32[]> kvp in pixel32Buffers )
			totalLength += ( kvp.Value.Length * 4 );

		return totalLength;
	}

	/// <summary>
	/// Tracked canvases are destroyed first, then font maps are disposed, then the pixel cache is
	/// cleared with a forced collection.
	/// </summary>
	void OnDestroy()
	{
		DestroyAllAliveTextures();
		ClearCachedFontMaps();
		ClearCachedPixelBuffers();
	}

	void OnGUI()
	{
		if ( DrawAverageCallsPerSecond )
		{
			// A lower GUI.depth draws on top, so the counter sits above other OnGUI content in a
			// 150x35 box at the bottom-right corner.
			GUI.depth = -1000;
			GUI.Label( new Rect( Screen.width - 150, Screen.height - 35, 150, 35 ), "CPS: " + callsPerSecondCount );
		}
	}
	#endregion


	#region Text2Flat TTF
	/// <summary>
	/// Returns its input unchanged, so the glyph array in TextToPixelBuffers starts at the full
	/// string length.
	/// </summary>
	public string cleanString( string txt )
	{
		string result = txt;

		return result;
	}

	/// <summary>
	/// Lays out text with a bitmap font map, producing one CharPixelBuffer per drawn glyph with its
	/// x and y in top-down pixel space, plus the total width and height. Line breaks, leading
	/// spaces and characters missing from the map produce no entry.
	/// </summary>
	CharPixelBuffer[] TextToPixelBuffers( string txt, out int finalWidth, out int finalHeight, LCFontSize fontSize = LCFontSize._24, LCFont font = LCFont.Noa, int wordWrapWidth = -1, bool centerAlign = false )
	{
		string filteredText = cleanString( txt );
		CharPixelBuffer[] pixelData = new CharPixelBuffer[filteredText.Length];
		finalWidth = 0;
		finalHeight = 0;

		// Find Draw infos
		FontMapData fontMap = fontMapData.Find( item => { return item.font == font && item.fontSize == fontSize; } );
		if ( fontMap == null )
		{
			fontMap = new FontMapData();

			fontMap.font = font;
			fontMap.fontSize = fontSize;
			fontMap.fontMapName = font.ToString() + fontSize.ToString();

			// Resources loading is routed through Loom to the main thread when this runs on a
			// worker thread.
			if ( !Loom.CheckIfMainThread() )
			{
				fontMap.fontTexture = (Texture2D)Loom.DispatchToMainThreadReturn( () => { return Resources.Load( BitmapResourcesPath + fontMap.fontMapName ); }, true );
				Loom.DispatchToMainThread( () => { cacheTextureInfo( XmlResourcesPath + fontMap.fontMapName, ref fontMap.charInfo, fontMap.fontTexture, ref fontMap.pixelBuffers ); }, true, true );
			}
			else
			{
				fontMap.fontTexture = Resources.Load( BitmapResourcesPath + fontMap.fontMapName ) as Texture2D;
				cacheTextureInfo( XmlResourcesPath + fontMap.fontMapName, ref fontMap.charInfo, fontMap.fontTexture, ref fontMap.pixelBuffers );
			}

			foreach ( KeyValuePair<int, CharInfo> kvp in fontMap.charInfo )
			{
				// The tallest glyph plus one becomes the line step used for consecutive line
				// breaks.
				fontMap.charMaxHeight = Mathf.Max( fontMap.charMaxHeight, kvp.Value.h + 1 ); // Almost, not the same, but works nice and never hurt anybody
			}

			// Color32 copies of every glyph are built once here, so layout does not convert them
			// again.
			foreach ( KeyValuePair<int, Color[]> kvp in fontMap.pixelBuffers )
			{
				fontMap.pixelBuffers32.Add( kvp.Key, ColorToColor32( kvp.Value ) );
			}

			fontMapData.Add( fontMap );
		}

		// Create buffered text
		char split = "\n".ToCharArray()[0];
		char split2 = "\r".ToCharArray()[0];
		char split3 = " ".ToCharArray()[0];
        
		int offset = 0;
		int offsetY = 0;
		int curChar = 0;
		int i = 0;

		bool hadLinebreak = false;
		List<int> centeredBlock = new List<int>() { 0 };
		bool needsBlockCenter = false;

		foreach ( char c in filteredText )
		{
			int c_f = (int)c;

			// Word-wrap lookahead: starting at the current offset, it adds the xadvance of each
			// following glyph up to the next space, line break or last character. If that boundary
			// character is in the map and the sum exceeds wordWrapWidth - 20, the current
			// character starts a new line. Example: width 200, offset 150, following glyphs adding
			// 40 gives 190 > 180, so it wraps. This runs for every character, not only at word
			// starts.
			if ( wordWrapWidth != -1 )
			{
				int predictedOffset = offset;
				for ( int idX = i + 1; idX < filteredText.Length; idX++ )
				{
					char prevChar = filteredText[idX];

					if ( prevChar == split3 || prevChar == split || prevChar == split2 || idX == filteredText.Length - 1 )
					{
						if ( fontMap.charInfo.ContainsKey( prevChar ) && predictedOffset > wordWrapWidth - 20 )
						{
							offsetY = finalHeight;
							offset = 0;
							needsBlockCenter = true;
						}

						break;
					}

					if ( fontMap.charInfo.ContainsKey( prevChar ) )
					{
						CharInfo previewCharInfo = fontMap.charInfo[prevChar];
						predictedOffset += previewCharInfo.xadvance;
					}
				}
			}

			// The first break moves to the bottom of everything placed so far. Each further break
			// in a row adds charMaxHeight, so any two adjacent break characters, \r\n included,
			// leave an empty line.
			if ( c_f == split || c_f == split2 )
			{
				needsBlockCenter = true;
				if ( hadLinebreak ) // Multi new line cases! :-(
				{
					offset = 0;
					offsetY = finalHeight + fontMap.charMaxHeight;
				}
				else
				{
					offsetY = finalHeight;
					offset = 0;
					hadLinebreak = true;
				}
			}
			else
			{
				// Skip leading spaces
				if ( offset == 0 && c_f == split3 )
				{
					needsBlockCenter = true;
					hadLinebreak = false; // Skip further entrys, to avoid second linebreak
					i++;
					continue;
				}
				hadLinebreak = false;


				if ( fontMap.charInfo.ContainsKey( c_f ) )
				{
					CharInfo info = fontMap.charInfo[c_f];

					// The glyph's own xoffset shifts it inside its advance; offset then moves by
					// xadvance for the next glyph.
					int x = offset + info.xoffset;

					CharPixelBuffer pixelBuffer = new CharPixelBuffer();
					pixelBuffer.buff = fontMap.pixelBuffers[c_f];
					pixelBuffer.buff32 = fontMap.pixelBuffers32[c_f];
					pixelBuffer.x = x;
					pixelBuffer.y = offsetY;
					pixelBuffer.w = info.w;
					pixelBuffer.h = info.h;

					finalWidth = Mathf.Max( finalWidth, x + info.w );
					finalHeight = Mathf.Max( finalHeight, offsetY + info.h );
					pixelData[curChar] = pixelBuffer;

					offset += info.xadvance;

					// Records the index of the first glyph on each new line; these indices split
					// pixelData into lines for centering.
					if ( centerAlign && needsBlockCenter )
					{
						centeredBlock.Add( curChar );
						needsBlockCenter = false;
					}

					curChar++;
				}
				else if ( DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Errors )
				{
					Debug.LogError( "Missing Key: " + fontSize + ", " + font.ToString() + ", char: " + c );
				}
			}

			i++;
		}

		// resize pixel array
		if ( curChar != pixelData.Length )
			Array.Resize<CharPixelBuffer>( ref pixelData, curChar );

		// Each line is shifted by half of its spare width. Example: finalWidth 300 and a line
		// spanning x 0 to 200 gives an offset of 50. A single line is left untouched because it
		// already defines finalWidth. Boundaries that are equal, such as a second 0 added by a
		// leading space, are skipped by the length check.
		if ( centerAlign )
		{
			centeredBlock.Add( curChar );
			if ( centeredBlock.Count > 2 )
			{
				for ( int idBlock = 1; idBlock < centeredBlock.Count; idBlock++ )
				{
					int idStart = centeredBlock[idBlock - 1];
					int idEnd = centeredBlock[idBlock];
					if ( idEnd - idStart > 0 )
					{
						float blockWidth = pixelData[idEnd - 1].x + pixelData[idEnd - 1].w - pixelData[idStart].x;
						int offsetBlockX = (int)( ( finalWidth - blockWidth ) / 2 );
                        
						for ( int idBlockAdjust = idStart; idBlockAdjust < idEnd; idBlockAdjust++ )
						{
							pixelData[idBlockAdjust].x += offsetBlockX;
						}
					}
				}
			}
		}

		return pixelData;
	}

	/// <summary>
	/// Scales 0..1 channels to 0..255 and truncates toward zero, so 0.5 becomes 127.
	/// </summary>
	Color32[] ColorToColor32( Color[] buff )
	{
		int w = buff.Length;
		Color32[] buffer = new Color32[w];

		int idX = w;
		float mul = 255.0f;
		while ( --idX > -1 )
		{
			Color c = buff[idX];
			buffer[idX] = new Color32( (byte)( c.r * mul ), (byte)( c.g * mul ), (byte)( c.b * mul ), (byte)( c.a * mul ) );
		}

		return buffer;
	}

	/// <summary>
	/// Reads the font description's first font/chars node. Each child's id, x, y, width, height,
	/// xoffset, yoffset and xadvance attributes become a CharInfo keyed by id; a repeated id makes
	/// Dictionary.Add throw. Each glyph's pixels are then copied from the font bitmap.
	/// </summary>
	void cacheTextureInfo( string xmlFileName, ref Dictionary<int, CharInfo> characterInfo, Texture2D srcTexture, ref Dictionary<int, Color[]> pixelsToCache )
	{
		TextAsset asset = Resources.Load( xmlFileName ) as TextAsset;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml( asset.text );
		XmlNodeList foundNode = doc.SelectNodes( "font/chars" );
		XmlNode charsNode = foundNode[0];

		characterInfo = new Dictionary<int, CharInfo>();

		foreach ( XmlNode chNode in charsNode )
		{
			//----------------while we are still in the loop grab the image info for the current char---------------
			CharInfo charInfo = new CharInfo();
			foreach ( XmlAttribute xa in chNode.Attributes )
			{

				if ( xa.Name == "id" )
				{
					charInfo.id = int.Parse( xa.Value );
				}
				else if ( xa.Name == "x" )
				{
					charInfo.x = int.Parse( xa.Value );
				}
				else if ( xa.Name == "y" )
				{
					charInfo.y = int.Parse( xa.Value );
				}
				else if ( xa.Name == "width" )
				{
					charInfo.w = int.Parse( xa.Value );
				}
				else if ( xa.Name == "height" )
				{
					charInfo.h = int.Parse( xa.Value );
				}
				else if ( xa.Name == "xoffset" )
				{
					charInfo.xoffset = int.Parse( xa.Value );
				}
				else if ( xa.Name == "yoffset" )
				{
					charInfo.yoffset = int.Parse( xa.Value );
				}
				else if ( xa.Name == "xadvance" )
				{
					charInfo.xadvance = int.Parse( xa.Value );
				}
			}

			characterInfo.Add( charInfo.id, charInfo );
		}

		foreach ( KeyValuePair<int, CharInfo> c in characterInfo )
		{
			int index = c.Key;
			CharInfo charInfo = c.Value;

			int w = charInfo.w;
			int h = charInfo.h;

			int x = charInfo.x;
			// The description measures y from the top and GetPixels measures from the bottom.
			// Example: a 256-high bitmap with glyph y 10 and height 20 reads from row 226.
			int y = srcTexture.height - charInfo.y - h;

			try
			{
				// If a glyph's rectangle cannot be read, the error is logged and that glyph gets
				// no pixel entry.
				Color[] pixels = srcTexture.GetPixels( x, y, w, h );

				pixelsToCache[index] = pixels;
			}
			catch ( Exception e )
			{
				if ( DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Errors )
					Debug.LogError( srcTexture.name + "\n" + e.Message );
			}
		}
	}
	#endregion


	#region Texture Utility
	// Threaded Version - Multi safe!
	private void FlattenTextureThreaded( object threadArgument )
	{
		FlattenTextureThreadData flattenInfo = (FlattenTextureThreadData)threadArgument;

		string canvasName = "flattendTexture_";

		Color32[] destBuff = new Color32[flattenInfo.canvasWidth * flattenInfo.canvasHeight];
		lock ( flattenInfo )
		{
			for ( int i = 0; i < flattenInfo.elements.Length; i++ )
			{
				FlattenTextureData elem = flattenInfo.elements[i];

				// Plain textures go at the element's x and y; any element with a non-empty label
				// is placed by CalcLabelPosition instead.
				if ( elem.hasTexture && elem.labelText == null )
				{
					BlendPixelBuffers( flattenInfo.colorBuffers[i], destBuff, elem.x, elem.y, elem.textureWidth, elem.textureHeight, flattenInfo.canvasWidth, flattenInfo.canvasHeight, elem.alpha );
					canvasName += "_" + elem.textureName;
				}

				if ( elem.labelText != null && elem.labelText != string.Empty )
				{
					Vector2 labelPosition = CalcLabelPosition( elem, elem.alignmentWidth, elem.alignmentHeight );
					BlendPixelBuffers( flattenInfo.colorBuffers[i], destBuff, Mathf.RoundToInt( labelPosition.x ), Mathf.RoundToInt( labelPosition.y ), elem.textureWidth, elem.textureHeight, flattenInfo.canvasWidth, flattenInfo.canvasHeight, elem.alpha );
					canvasName += "_" + elem.labelText.Substring( 0, Mathf.Min( elem.labelText.Length, 25 ) );
				}
			}
		}

		// Update on main-thread
		if ( !Loom.CheckIfMainThread() )
		{
			// Texture2D calls must run on Unity's main thread, so the result is applied there.
			Loom.DispatchToMainThread( () => { ApplyThreadedFlattendTexture( flattenInfo, destBuff, canvasName, flattenInfo.makeNoLongerReadable ); }, true, true );
		}
		else
		{
			ApplyThreadedFlattendTexture( flattenInfo, destBuff, canvasName, flattenInfo.makeNoLongerReadable );
		}
	}

	/// <summary>
	/// Writes the blended buffer into the canvas, compresses it in high quality, and uploads it
	/// without mipmaps, discarding the CPU copy when requested. A canvas in the wrong format is
	/// logged and skipped, and its callback never fires.
	/// </summary>
	void ApplyThreadedFlattendTexture( FlattenTextureThreadData flattenInfo, Color32[] destBuff, string canvasName, bool makeNoLongerReadable )
	{
		if ( flattenInfo.canvas.format != TextureFormat )
		{
			if ( DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Errors )
				Debug.LogError( "FlattenTexture - Wrong Format! : " + flattenInfo.canvas.format + ", name: " + flattenInfo.canvas.name );

			return;
		}

		flattenInfo.canvas.SetPixels32( destBuff );
		flattenInfo.canvas.Compress( true );
		flattenInfo.canvas.Apply( false, makeNoLongerReadable );

		callsPerSecondCount++;
		// Only the first apply names and tracks the canvas, so the list holds no duplicates.
		if ( !newCanvasTracking.Contains( flattenInfo.canvas ) )
		{
			flattenInfo.canvas.name = canvasName;
			newCanvasTracking.Add( flattenInfo.canvas );
		}

		if ( flattenInfo.onComplete != null )
			flattenInfo.onComplete( flattenInfo.canvas );

		// Clears references so the large arrays can be collected; the thread data must not be used
		// again after this.
		flattenInfo.cacheColorBuffers = false;
		flattenInfo.canvas = null;
		flattenInfo.colorBuffers = null;
		flattenInfo.elements = null;
	}

	/**
	 * Calculate label position in FlatTexture
	 */
	public static Vector2 CalcLabelPosition( FlattenTextureData element, int finalWidth, int finalHeight )
	{
		int lOffX = 0;
		int lOffY = 0;

		int l = element.x;

		int t = element.y;

		switch ( element.labelAlignment )
		{
			case TextAnchor.UpperCenter: // 7
				lOffX = l - element.alignmentWidth / 2;
				lOffY = t - element.alignmentHeight;
				break;
			case TextAnchor.UpperLeft: // 6
				lOffX = l;
				lOffY = t - element.alignmentHeight;
				break;
			case TextAnchor.UpperRight:// 8
				lOffX = l - element.alignmentWidth;
				lOffY = t - element.alignmentHeight;
				break;
			case TextAnchor.MiddleCenter: // 4
				lOffX = l - element.alignmentWidth / 2;
				lOffY = t - element.alignmentHeight / 2;
				break;
			case TextAnchor.MiddleLeft: // 3
				lOffX = l;
				lOffY = t - element.alignmentHeight / 2;
				break;
			case TextAnchor.MiddleRight: // 5
				lOffX = l - element.alignmentWidth;
				lOffY = t - element.alignmentHeight / 2;
				break;
			case TextAnchor.LowerCenter: // 1
				lOffX = l - element.alignmentWidth / 2;
				lOffY = t;
				break;
			case TextAnchor.LowerLeft: //0
				lOffX = l;
				lOffY = t;
				break;
			case TextAnchor.LowerRight: // 2
				lOffX = l - element.alignmentWidth;
				lOffY = t;
				break;
		}

		return new Vector2( lOffX, lOffY );
	}

	/// <summary>
	/// The source position is measured from the top of the destination and is flipped here to
	/// Unity's bottom-up rows, then clipped to the destination. Example: a 20x10 source at (90, 5)
	/// on a 100x100 destination starts at row 85, and only 10 columns are copied. At x -5, the
	/// first 5 source columns are skipped.
	/// </summary>
	public static void BlendPixelBuffers( Color32[] sourceBuff, Color32[] destBuff, int soureX, int sourceY, int sourceWidth, int sourceHeight, int destWidth, int destHeight, float alpha = 1.0f )
	{
		if ( soureX >= destWidth || sourceY >= destHeight )
			return; // no cut here as destHeight / destWidth can't be < 0 anyway

		if ( soureX + sourceWidth < 0 || sourceY + sourceHeight < 0 )
			return; // slight performance improvement on valid negative values

		sourceY = destHeight - sourceY - sourceHeight;

		int startX = Mathf.Max( 0, soureX );
		int startY = Mathf.Max( 0, sourceY );
		int offsetX = Mathf.Max( 0, -soureX );
		int offsetY = Mathf.Max( 0, -sourceY );
		int sourceMaxWidth = Mathf.Min( sourceWidth, destWidth - soureX );
		int sourceMaxHeight = Mathf.Min( sourceHeight, destHeight - sourceY );

		byte emptyAlpha = 0x00;
		bool needsAlphaCalc = alpha != 1.0f;

		for ( int y = sourceMaxHeight - offsetY; --y > -1; )
		{
			int yIdOffset = ( startY + y ) * destWidth;
			int yBuffIdOffset = ( offsetY + y ) * sourceWidth;

			for ( int x = sourceMaxWidth - offsetX; --x > -1; )
			{
				int destID = startX + x + yIdOffset;
				int sourceID = offsetX + x + yBuffIdOffset;

				Color32 current = destBuff[destID];
				Color32 target = sourceBuff[sourceID];

				// A fully transparent source pixel leaves the destination untouched.
				if ( target.a == emptyAlpha )
					continue; // No transparency, source is not used

				// On an empty destination pixel the source is copied, and its alpha is scaled by
				// the element alpha when that is below 1.
				if ( current.a == emptyAlpha )
				{
					if ( needsAlphaCalc ) // No transparency, destination is empty
						destBuff[destID] = new Color32( target.r, target.g, target.b, (byte)( target.a * alpha ) );
					else
						destBuff[destID] = target;

					continue;
				}

				// The colour moves toward the source by its effective alpha, and the result keeps
				// the larger of the two scaled alphas. Example: destination alpha 128, source
				// alpha 64, element alpha 1 gives a 25% blend with alpha kept at 128. A fully
				// opaque effective source replaces the pixel outright.
				float newAlpha = (float)target.a / 255f * alpha;

				if ( newAlpha != 1.0f )
				{
					float currentAlpha = (float)current.a / 255f * alpha;
					if ( newAlpha > currentAlpha )
					{
						Color32 newColor = Color32.Lerp( current, target, newAlpha );
						newColor.a = System.Convert.ToByte( newAlpha * 255 );

						destBuff[destID] = newColor;
					}
					else
					{
						Color32 newColor = Color32.Lerp( current, target, newAlpha );

						newColor.a = current.a;

						destBuff[destID] = newColor;
					}
				}
				else
				{
					destBuff[destID] = target;
				}
			}
		}
	}

	/**
	 * Colorize a pixel buffer
	 */
	public Color[] ColorizePixelBuffer( Color[] pixels, Color color )
	{
		Color[] result = new Color[pixels.Length];
		System.Array.Copy( pixels, result, pixels.Length );

		float r = color.r;
		float g = color.g;
		float b = color.b;
		float a = color.a;

		int i = result.Length;
		while ( --i > -1 )
		{
			result[i] = new Color( r, g, b, result[i].a * a );
		}

		return result;
	}

	/**
	 * Calculate label size for flatten texture
	 */
	public Vector2 CalcLabelSize( FlattenTextureData element )
	{
		int w_r = 0, h_r = 0;
		TextToPixelBuffers( element.labelText, out w_r, out h_r, element.labelFontSize, element.labelFont, element.labelWordWrapWidth );
		return new Vector2( w_r, h_r );
	}

	/// <summary>
	/// Measures with TextUtility.CalculateSize and the TrueType font, with centering off.
	/// </summary>
	public Vector2 CalcLabelSize( string text, LCFontSize fontSize = LCFontSize._24, LCFont font = LCFont.Noa, int wordWrapWidth = -1 )
	{
		Font realFont = NoaFont;
		if ( font == LCFont.Verdana )
		{
			realFont = VerdanaFont;
		}

		Vector2 size = GRPCore.Instance.textUtility.CalculateSize( text, realFont, GetRealFontSize( fontSize ), 2, wordWrapWidth, false );
		return size;
	}


	/// <summary>
	/// Null element or empty label gives an empty Rect. The position comes from the element's
	/// stored alignment size, and the size is measured fresh by TextUtility.
	/// </summary>
	public Rect CalcLabelRect( FlattenTextureData element )
	{
		if ( element == null || element.labelText == null || element.labelText == string.Empty )
			return new Rect();

		int finalWidth = 0, finalHeight = 0;
		Vector2 position = CalcLabelPosition( element, finalWidth, finalHeight );

		Font realFont = NoaFont;
		if ( element.labelFont == LCFont.Verdana )
		{
			realFont = VerdanaFont;
		}
		Vector2 calculatedSize = GRPCore.Instance.textUtility.CalculateSize( element.labelText, realFont, GetRealFontSize( element.labelFontSize ), 2, element.labelWordWrapWidth, element.labelCenterAlign );

		return new Rect( position.x, position.y, calculatedSize.x, calculatedSize.y );
	}

	public Texture2D GetEmptyCanvas( int width, int height )
	{
		// No mipmaps; the initial contents do not matter because flattening overwrites every
		// pixel.
		Texture2D result = new Texture2D( width, height, TextureFormat, false );
		result.anisoLevel = canvasAnisotropicLevel;
		result.filterMode = canvasFilterMode;

		return result;
	}

	/// <summary>
	/// On a cache hit the timestamp is refreshed and the same cached array is returned, so callers
	/// must not modify it. Canvases from newCanvasTracking are read but never cached.
	/// </summary>
	public Color32[] GetPixels32( Texture2D source, bool cacheColorBuffers = true )
	{
		if ( source == null )
		{
			if ( DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings )
				Debug.LogWarning( "Source is null" );
			return null;
		}

		int instanceId = source.GetInstanceID();
		if ( pixel32Buffers.ContainsKey( instanceId ) )
		{
			// update buffering timestamp
			pixel32BufferTimestamps[instanceId] = Time.realtimeSinceStartup;

			// Return Cached Pixel Buffer
			return pixel32Buffers[instanceId];
		}

		// Return newly Pixel Buffer
		Color32[] clr32 = source.GetPixels32();

		// and buffer it for speed
		if ( cacheColorBuffers && !newCanvasTracking.Contains( source ) )
		{
			pixel32Buffers.Add( instanceId, clr32 );
			pixel32BufferTimestamps.Add( instanceId, Time.realtimeSinceStartup );
		}

		return clr32;
	}

	/// <summary>
	/// Tracked canvases lose their cache entry, are destroyed and untracked, and the caller's
	/// reference is set to null through ref. Any other texture is unloaded only when
	/// unloadAllResources is set, and the reference is kept.
	/// </summary>
	public void TryDestroySafely( ref Texture2D texture, bool unloadAllResources = false )
	{
		if ( texture == null )
			return;

		if ( newCanvasTracking.Contains( texture ) ) // dynamic textures
		{

			int id = texture.GetInstanceID();
			if ( pixel32Buffers.ContainsKey( id ) )
			{
				pixel32Buffers.Remove( id );
				pixel32BufferTimestamps.Remove( id );
			}

			Destroy( texture );
			newCanvasTracking.Remove( texture );

			texture = null;
		}
		else if ( unloadAllResources )
		{
			if ( DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings )
				Debug.LogWarning( "About to unload: " + texture.name, texture );

			Resources.UnloadAsset( texture );
		}
	}

	/// <summary>
	/// Every tracked canvas is destroyed, so references held elsewhere then compare equal to null
	/// under Unity's object rules.
	/// </summary>
	public void DestroyAllAliveTextures()
	{
		if ( newCanvasTracking == null )
			return;

		foreach ( Texture2D texture in newCanvasTracking )
		{
			Destroy( texture );
		}

		if ( DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings )
			Debug.LogWarning( "Destroyed " + ( newCanvasTracking.Count ) + " flattend textures! Please pay attention to NULL-ref errors!" );

		newCanvasTracking.Clear();
	}

	/// <summary>
	/// Disposes and forgets every font map, so the next layout reloads it from Resources.
	/// </summary>
	public void ClearCachedFontMaps()
	{
		foreach ( FontMapData data in fontMapData )
		{
			data.Dispose();
		}
		fontMapData.Clear();
	}

	/// <summary>
	/// Can also be run from the component's context menu. Destroyed canvases still in the list
	/// compare equal to null, so they count as flattened but not alive.
	/// </summary>
	[ContextMenu( "Track Flattend Textures!" )]
	public void TrackFlattendTextures()
	{
		string stillAlive = string.Empty;
		int i = newCanvasTracking.Count;
		int numStillAlive = 0;
		while ( --i > -1 )
		{
			Texture2D current = newCanvasTracking[i];
			if ( current != null )
			{
				stillAlive += "        still alive: " + current.name + "\n";
				numStillAlive++;
			}
		}

		string debugMessage = "--- Start tracking Flattend Textures ( " + numStillAlive + "/" + newCanvasTracking.Count + " alive/flattend so far.";

		debugMessage += stillAlive;

		debugMessage += "--- End tracking Flattend Textures ---\n";

		if ( DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings )
			Debug.LogWarning( debugMessage );
	}
	#endregion


	#region internal helpers
	/// <summary>
	/// Carries everything the blend step needs and serves as the lock object in
	/// FlattenTextureThreaded.
	/// </summary>
	private class FlattenTextureThreadData
	{
		public FlattenTextureData[] elements;
		public Color32[][] colorBuffers;
		public Texture2D canvas;
		public int canvasWidth;
		public int canvasHeight;
		public bool cacheColorBuffers;
		public bool makeNoLongerReadable;
		public TextureCompleteEvent onComplete;
	}
	#endregion
}
