using UnityEngine;
using System.Collections.Generic;
using System;

public class TextUtility : UniqueMonoBehaviour {

	private const int MaxTexturePoolSize = 16;
	private const int smallestSize = 16;

	[SerializeField] private Font NoaFont;
	[SerializeField] private Font VerdanaFont;
	[SerializeField] private bool UseRenderTexturePool;

	private Camera myRenderCam;
	private Vector3 position = new Vector3(10000, 0, 0);
	private List<Texture2D> texturePool = new List<Texture2D>();
	private Dictionary<string, float> charWidthDict;
	
	protected override void Awake(){
		base.Awake();
		myRenderCam = GetComponent<Camera>();
		DontDestroyOnLoad(myRenderCam);
		myRenderCam.enabled = false;
		
		// needs to be inside the "interior" of the platform running this script!
		myRenderCam.transform.position = position;

		// set camera to render only layer 31
		myRenderCam.cullingMask = int.MinValue; // binary: 1000 0000 0000 0000 0000 0000 0000 0000
		// The clear colour set before each render uses the text's RGB with alpha 0, so bilinear
		// edge pixels keep the text colour and only fade in alpha.
		myRenderCam.clearFlags = CameraClearFlags.SolidColor;
		myRenderCam.clearStencilAfterLightingPass = false;
		myRenderCam.renderingPath = RenderingPath.VertexLit;

		// setup orthographic camera
		myRenderCam.orthographic = true;
		// The text object is placed at z + 100, inside this 99 to 101 clip range, so nothing else
		// at this position gets drawn.
		myRenderCam.nearClipPlane = 99;
		myRenderCam.farClipPlane = 101;

		charWidthDict = new Dictionary<string, float>();
	}

	#region no-running-generated textures pool
	public void ClearPoolTextures() {
		if(texturePool != null && texturePool.Count > 0) {
			foreach(Texture2D txt in texturePool) {
				if(Application.isPlaying) {
					DestroyImmediate(txt);
				} else {
					Destroy(txt);
				}
			}
		}
	}
	
	public Texture2D FetchTexture(int width, int height) {
		int index = texturePool.FindIndex((Texture2D item) => { return (item.width == width && item.height == height); });
		if(index != -1) {
			Texture2D texture = texturePool[index];
			// A texture taken from the pool is removed from it, so the caller owns it until it is
			// stored again.
			texturePool.RemoveAt(index);
			
			return texture;
		} else {
			Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false, false);
			DontDestroyOnLoad(texture);
			
			return texture;
		}
	}
	
	public void StoreTexture(Texture2D texture) {
		// Only power-of-two textures are pooled; others are destroyed at once.
		if(! MathHelper.IsPowerOfTwo(texture.width) || ! MathHelper.IsPowerOfTwo(texture.height)) {
			Destroy(texture);
			return;
		}
		
		// When the pool is full, the oldest entry (index 0) is destroyed to make room.
		if(texturePool.Count >= MaxTexturePoolSize) {
			Destroy(texturePool[0]);
			texturePool.RemoveAt(0);
		}
		
		texturePool.Add(texture);
	}
	#endregion

	public Texture2D RenderText(string text, out int finalWidth, out int finalHeight, Color color, Font font, int fontSize, int renderSamples = 2, bool makeNoLongerReadable = true, bool usePOT = true, int wordwrapWidth = -1, 
	                            bool centerAlign = false, bool isUsedForFlattening = false) {
		
		if(text == null) {
			finalWidth = 0; finalHeight = 0;
			return null;
		}

		renderSamples = Mathf.Max(renderSamples, 1); // at least 1
		// One sample means the mesh size is only doubled and no downscaling pass runs, e.g. 18
		// renders at 36.
		if(GRPCore.Instance.platformWatchdog.performanceIndex == PlatformPerformanceIndex.fallbackRequired || fontSize > 18) {
			renderSamples = 1; // safety check
		}

		// Create gameobject with text component
		GameObject go = new GameObject("Text Game Object");
		go.transform.position = new Vector3(position.x, position.y, position.z + 100);
		TextMesh tm = go.AddComponent<TextMesh>();
		tm.font = font;		
		// Text is rendered at 2^renderSamples times the size, then halved renderSamples - 1 times.
		// E.g. samples 2, size 12: the mesh uses 48 and the bounds are divided by 2.
		tm.fontSize = (int)Mathf.Pow(2, renderSamples) * fontSize;
		tm.text = text;
		tm.characterSize = 4;
		tm.color = color;
		
		go.layer = 31; // unused layer
		
		// The camera setup from Awake is repeated here in case the camera reference has been lost.
		if(myRenderCam == null){
			if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings)
				Debug.LogWarning("Camara is null!!");
			myRenderCam = GetComponent<Camera>();
			myRenderCam.enabled = false;
			
			// needs to be inside the "interior" of the platform running this script!
			myRenderCam.transform.position = position;

			// set camera to render only layer 31
			myRenderCam.cullingMask = int.MinValue; // binary: 1000 0000 0000 0000 0000 0000 0000 0000
			myRenderCam.clearFlags = CameraClearFlags.SolidColor;
			myRenderCam.clearStencilAfterLightingPass = false;
			myRenderCam.useOcclusionCulling = false;

			// setup orthographic camera
			myRenderCam.orthographic = true;
			myRenderCam.nearClipPlane = 99;
			myRenderCam.farClipPlane = 101;
		}
		myRenderCam.backgroundColor = new Color(color.r, color.g, color.b, 0f);

		if(centerAlign) {
			tm.alignment = TextAlignment.Center;
		}
		
		MeshRenderer renderer = go.GetComponent<MeshRenderer>();
		renderer.material = tm.font.material;
		
		// Let's do this now
		if(wordwrapWidth > 0) {
			FitToWidth(tm, wordwrapWidth * (int)Mathf.Pow(2, renderSamples - 1));
		}
		
		Vector3 size = renderer.bounds.size;
		finalWidth = ((int)Mathf.Round(size.x) / (int)Mathf.Pow(2, renderSamples - 1));
		finalHeight = ((int)Mathf.Round(size.y) / (int)Mathf.Pow(2, renderSamples - 1));
		
		// restore fontsize
		tm.fontSize = (int)Mathf.Pow(2, renderSamples) * fontSize;
		
		// Center and zoom camera onto it
		Vector3 extents = renderer.bounds.extents;		
		// Extents are half-sizes, so the target rect is twice renderSize. E.g. extents 50x10 with
		// POT give 64x16, a 128x32 render and, after one halving, a 64x16 texture.
		Vector2 renderSize = usePOT ? new Vector2(MakePowerOfTwo((int)extents.x, true), MakePowerOfTwo((int)extents.y, true)) : new Vector2( Mathf.Round(extents.x), Mathf.Round(extents.y) );
		if(!usePOT) {
			if(renderSize.x < smallestSize || renderSize.y < smallestSize) {
				if(renderSize.x < smallestSize) {
					renderSize.x = smallestSize;
				} else {
					renderSize.y = smallestSize;
				}
			}
		}
		// Integer division: fontSize 12 with two samples gives 12/4*2 = 6.
		float heightFix = fontSize / 4 * (int)Mathf.Pow(2, renderSamples - 1);
		float middleOfText = renderSize.y;
		if(font.name.Equals("NOA_16")) middleOfText -= heightFix;

		// Moves the text's top-left to the top-left of the view, whose half-height is
		// renderSize.y.
		go.transform.position += new Vector3(-renderSize.x, middleOfText, 0);			
		Rect rect = new Rect(0, 0, renderSize.x * 2, renderSize.y * 2);
		
		// Create texture and destination rect
		RenderTexture renderTexture = RenderTexture.GetTemporary ((int)rect.width, (int)rect.height, 24, RenderTextureFormat.ARGB32);
		myRenderCam.targetTexture = renderTexture;
		myRenderCam.orthographicSize = Mathf.Round(renderSize.y);
		myRenderCam.Render ();
		
		// Reduce texture size: Downscaling algorithm - the trick is to use 50% bilinear interpolation!
		// Basically, this leaves less gaps between pixels, making the result smooth and less pixelated
		
		RenderTexture finalTexture = renderTexture;
		finalTexture.filterMode = FilterMode.Bilinear;
		if(renderSamples > 1) {
			RenderTexture originalTexture = renderTexture;
			originalTexture.filterMode = FilterMode.Bilinear;
			for(int i = renderSamples; i > 1; i--) {
				RenderTexture smallTexture = RenderTexture.GetTemporary(originalTexture.width / 2, originalTexture.height / 2, originalTexture.depth, originalTexture.format);			
				smallTexture.filterMode = FilterMode.Bilinear;
				Graphics.Blit(originalTexture, smallTexture);
				// The first render texture is kept until the end and released there. Each
				// intermediate one is released as soon as it has been halved.
				if(originalTexture != renderTexture) {
					RenderTexture.ReleaseTemporary(originalTexture);
				}
				originalTexture = smallTexture;
			}
			finalTexture = originalTexture;
		}

		// Create new texture and save it
		RenderTexture.active = finalTexture;
		Texture2D newTexture = isUsedForFlattening ? FetchTexture(finalTexture.width, finalTexture.height) : new Texture2D(finalTexture.width, finalTexture.height, TextureFormat.ARGB32, false, false);		
		Rect finalRect = new Rect(0, 0, finalTexture.width, finalTexture.height);
		newTexture.ReadPixels(finalRect, 0, (int)(finalTexture.height - finalRect.height), false);
		// Pool textures are not applied here, so their pixels stay CPU-side and readable.
		if(!isUsedForFlattening) newTexture.Apply(false, makeNoLongerReadable);
		
		myRenderCam.targetTexture = null;
		RenderTexture.active = null;
		if(finalTexture != renderTexture) {
			RenderTexture.ReleaseTemporary(renderTexture);
			RenderTexture.ReleaseTemporary(finalTexture);
		} else {
			RenderTexture.ReleaseTemporary(finalTexture);
		}
		
		// Destroy temporary object
		DestroyImmediate(go);
		
		return newTexture;
	}

	public Vector2 CalculateSize(string text, Font font, int fontSize, int renderSamples = 2, int wordwrapWidth = -1, bool centerAlign = false) {
		// Null or empty text measures as zero without creating an object.
		if(text == null || text.Equals(string.Empty)) {
			return Vector2.zero;
		}
		
		renderSamples = Mathf.Max(renderSamples, 1); // at least 1
		if(GRPCore.Instance.platformWatchdog.performanceIndex == PlatformPerformanceIndex.fallbackRequired || fontSize > 18) {
			renderSamples = 1; // safety check
		}
		
		// Create gameobject with text component
		GameObject go = new GameObject("Text Game Object");
		go.transform.position = new Vector3(position.x, position.y, position.z + 100);
		TextMesh tm = go.AddComponent<TextMesh>();
		tm.font = font;		
		tm.fontSize = (int)Mathf.Pow(2, renderSamples) * fontSize;
		tm.text = text;
		tm.characterSize = 4;
		
		go.layer = 31; // unused layer

		if(centerAlign) {
			tm.alignment = TextAlignment.Center;
		}

		MeshRenderer renderer = go.GetComponent<MeshRenderer>();
		renderer.material = tm.font.material;
		
		// Let's do this now
		if(wordwrapWidth > 0) {
			FitToWidth(tm, wordwrapWidth * (int)Mathf.Pow(2, renderSamples - 1));
		}
		
		Vector3 size = renderer.bounds.size;
		int finalWidth = ((int)Mathf.Round(size.x) / (int)Mathf.Pow(2, renderSamples - 1));
		int finalHeight = ((int)Mathf.Round(size.y) / (int)Mathf.Pow(2, renderSamples - 1));

		Vector2 calculatedSize = new Vector2(finalWidth, finalHeight);
		
		// Destroy temporary object
		DestroyImmediate(go);

		return calculatedSize;
	}

	public static bool IsPowerOfTwo(int x) {
	    return (x > 0) && ((x & (x - 1)) == 0);
	}

	public static int MakePowerOfTwo(int x, bool roundToCeiling = true) {
		// Values of 1 or less come back unchanged and values below 16 become 16. Otherwise the
		// next power of two is returned, or the previous one without ceiling rounding: 100 gives
		// 128 or 64.
		if(IsPowerOfTwo(x) && x >= smallestSize) return x;
		
		if(x <= 1) {
			return x;
		}
		if(x < smallestSize) {
			return smallestSize;
		}

		int powerOfTwo = 1;
		int previous = 1;
		while(x > powerOfTwo) {
			previous = powerOfTwo;
			powerOfTwo *= 2;
		}
		return roundToCeiling ? powerOfTwo : previous;
	}

	void OnDestroy() {
		Destroy(myRenderCam);

		ClearPoolTextures();
	}

	private int GetRealFontSize(LCFontSize size) {
		switch(size) {
		case LCFontSize._16: return 16;
		case LCFontSize._18: return 18;
		case LCFontSize._20: return 20;
		case LCFontSize._22: return 22;
		case LCFontSize._24: return 24;
		case LCFontSize._32: return 32;
		case LCFontSize._40: return 40;
		case LCFontSize._48: return 48;
		default: return (int)size;
		}
	}

	// http://stackoverflow.com/questions/12993924/how-can-i-use-a-wordwrap-property-in-unity-text-meshes
	public void FitToWidth(TextMesh textMesh, int wantedWidth) {
		// Text that already fits is left untouched.
		if (textMesh.renderer.bounds.size.x <= wantedWidth)
			return;
		
		//remember the original value, so we dont fuck it up
		string originalText = textMesh.text;
		textMesh.text = string.Empty;
		
		//split text into lines
		string[] lines = originalText.Split(new[] {'\n'});
		int nLines = lines.Length;
		
		//run over all lines and call wrapLine
		int i = 0;
		foreach (string line in lines) {
			i++;
			textMesh.text += wrapLine(textMesh, line, wantedWidth);

			if(i < nLines)
				textMesh.text += "\n";
		}
	}

	private string wrapLine(TextMesh textMesh, string s, int w) {
		
		//if trivial, give those back
		if (w == 0 || s.Length <= 0) {
			return s;
		}

		char currentChar;
		string key;

		char[] charBuffer = s.ToCharArray();
		float currentWidth = 0;
		float wordWidth = 0;
		int buffer = 0;

		//what we eventually want to return
		string elWrapLine = string.Empty;
		string tempWord = string.Empty;

		//save the original value of the textmesh for later
		string prevText = textMesh.text;
		int prevSize = textMesh.fontSize;
		string fontName = textMesh.font.name;

		bool isChineseText = DictionaryDeserializer.dictionary.Language.Equals("Chinese");
		char prevChar = '\n';

		//iterate over the string in the character buffer
		for (int i = 0; i < charBuffer.Length; ++i) {

			//ok, get the current character at the current position and put it in a "buffer" variable
			currentChar = charBuffer[i];

			// Cache key is the character, the font name and the already scaled font size, e.g. 'W'
			// + "Arial" + 48 gives "WArial48". The same glyph at another size gets its own entry.
			key = currentChar.ToString() + fontName + prevSize;
			//fit the thing in the textmesh, so we can get the bound width
			if(charWidthDict.ContainsKey(key)) {
				currentWidth = charWidthDict[key];
			} else {
				if(currentChar != ' ') {
					textMesh.text = string.Empty + currentChar; //append the current letter
					currentWidth = textMesh.renderer.bounds.size.x;
				} else {
					char previousChar = 'a';
					float prevCharWidth = 0;
					if(i > 0) {
						previousChar = charBuffer[i-1];
						string prevKey = previousChar.ToString() + fontName + prevSize;
						// No key check is needed here: the previous iteration always cached the
						// width of charBuffer[i-1] under this same font and size key.
						prevCharWidth = charWidthDict[prevKey];
					} else {
						// hack!
						string prevKey = previousChar.ToString() + fontName + prevSize;
						float localWidth = 0;
						if(charWidthDict.ContainsKey(prevKey)) {
							localWidth = charWidthDict[prevKey];
						} else {
							textMesh.text = string.Empty + previousChar; //append the current letter
							localWidth = textMesh.renderer.bounds.size.x;
							charWidthDict.Add(prevKey, localWidth);
						}
						prevCharWidth = localWidth;
					}

					textMesh.text = string.Empty + previousChar + currentChar + previousChar;
					// A lone space has no width of its own to measure, so it is placed between two
					// copies of the neighbouring character. E.g. "a a" at 30 with "a" at 12 gives
					// a space of 30 - 2*12 = 6.
					currentWidth = textMesh.renderer.bounds.size.x - 2 * prevCharWidth;
					textMesh.text = string.Empty + currentChar; // let's leave text on current char for later (last loop)
				}
				charWidthDict.Add(key, currentWidth);
			}

			if(isChineseText) {
				List<char> endLineOnly = new List<char>(DictionaryDeserializer.chineseCharsNotEnd);
				List<char> startLineOnly = new List<char>(DictionaryDeserializer.chineseCharsNotBegin);
				if(i == charBuffer.Length - 1) { // last char
					wordWidth += currentWidth;
					tempWord += currentChar.ToString();
				}
				// Wraps per character. A character from chineseCharsNotBegin, or one following a
				// character from chineseCharsNotEnd, stays on the current line even past the
				// width.
				if(buffer + currentWidth < w || startLineOnly.Contains(currentChar) || endLineOnly.Contains(prevChar)) { // let's wrap per char, not per word
					buffer = (int)Mathf.RoundToInt(buffer + currentWidth);
					elWrapLine += currentChar;
				} else {
					buffer = (int)Mathf.RoundToInt(currentWidth);
					elWrapLine += "\n" + currentChar;
				}
				prevChar = currentChar;
			} else {
				//now, we check to see if we have hit a split character (a space or newline)
				if (currentChar ==' ' || i == charBuffer.Length - 1) {

					if(currentChar != ' ') {
						wordWidth += currentWidth;
						tempWord += currentChar.ToString();
					}

					if (buffer + wordWidth < w) {

						//append the word to the final wrapped text
						buffer = (int)Mathf.RoundToInt(buffer + wordWidth); 
						elWrapLine += tempWord;
					} else {
						
						// we can assume that the size of one word is prolly smaller than the desired width, so we wrap before this word 
						// (i.e. on the last char, which is a space that we add on the next iteration)
						buffer = (int)Mathf.RoundToInt(wordWidth);

						// tempWord starts with the space that ended the previous word, so
						// replacing it breaks the line right before this word.
						elWrapLine += tempWord.Replace(" ", "\n");
					}

					//we reset the word width, because we have hit a space and started a new word
					tempWord = string.Empty;	
					wordWidth = 0f;
				}

				//take all the incoming words and add them together, until we hit a blank space (which will be evaluated on the next iteration)
				tempWord += currentChar.ToString();
				wordWidth += currentWidth;
			}
		}

		//restore the original value to the textmesh, I DON'T WANT TO MESS WITH DATARRHHHH
		textMesh.text = prevText;

		return elWrapLine;
	}
}
