/*
 * Shows short on-screen messages in the airport layer. Each message is a rendered text texture
 * drawn over a warning background chosen by text width; it blinks during the first fifth of its
 * life and is removed after nine seconds. AddMessage is static, so any code can call it; it frees
 * every existing message texture and keeps only the new message in the shared static list. OnGUI
 * then positions, draws and ages that message. When DebugMemory is set, Update samples heap and GC
 * memory once a second and OnGUI prints them.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// One message: its texture, the rendered text size, its screen position, and its age measured
/// against a lifetime in seconds.
/// </summary>
class LogWindowItem 
{
	public Texture2D texture;
	public Vector2 textureSize = Vector2.zero;
	public Vector2 position = Vector2.zero;
	public string text = string.Empty;
	public float age = 0f;
	public float lifeTime = 9f;
	public LogWindowItemSpawnPosition logWindowItemSpawnPosition;
	
	public LogWindowItem (string txt, Texture2D txture, Vector2 pos, LogWindowItemSpawnPosition spawnPosition)
	{
		this.text = txt;
		this.texture = txture;
		this.position = pos;
		this.logWindowItemSpawnPosition = spawnPosition;
	}
	
}

public class LogWindow : MonoBehaviour
{
 
	public static bool DebugMemory = false;
	
	static Vector2 screenOffset = new Vector2();
	static List<LogWindowItem> logWindowItems = new List<LogWindowItem>();
	
	static float verticalSpacing = 6;
	
	/// <summary>
	/// Starts at 0.9 of the 1-second interval, so the first memory sample comes about 0.1 seconds
	/// after start.
	/// </summary>
	private float elapsedUpdateMemTime = 0.9f;
	private float updateMemTimeInterval = 1f;
	
	private float elapsedCheatTime = 0f;
	private float cheatTimeInterval = 1f;
	
	private uint usedHeapSize;
	private long totalMemory;
	private int runTimeMemSize = 0;
	
	void Awake()
	{
		// The list is static and outlives this component, so each new instance starts with it
		// empty.
		logWindowItems = new List<LogWindowItem>();
	}
	
	// Use this for initialization
	void Start ()
	{
		// Messages stack upward from 260 units above the screen bottom; with Screen.height 1024
		// the base is 764.
		screenOffset = new Vector2(10, Screen.height - 260); 
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(DebugMemory)
		{
			elapsedUpdateMemTime += Time.deltaTime;
			if(elapsedUpdateMemTime > updateMemTimeInterval)
			{
				usedHeapSize = Profiler.usedHeapSize;
				totalMemory = System.GC.GetTotalMemory(false);
				elapsedUpdateMemTime = 0;
			}
			
		}
	}
	
	void OnGUI()
	{

		if(DebugMemory)
		{
			// Byte counts are divided by 1,000,000, so the display is in decimal megabytes.
			GUI.Label(new Rect(10, Screen.height * 0.65f, 1000, 60), "Used heap: " + (usedHeapSize / 1000000f) + " mb.\nTotal memory: " + (totalMemory / 1000000f) + " mb");
			
		}
		
		// Messages are neither drawn nor aged outside the airport layer or while the store popup
		// exists, so their lifetime pauses there.
		if((AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport) && !AMCore.Instance.hudManager.storePopup.isCreated)
		{
			float height = screenOffset.y;
			
			// Walks from newest to oldest so the newest DEFAULT message sits lowest. Each message
			// moves the height up by its texture height plus 6, so a 30-high texture under base
			// 764 lands at 728.
			for (int i = logWindowItems.Count - 1; i >= 0; i--)
			{
				GUI.color = Color.white;
				LogWindowItem lwi = logWindowItems[i];
				Texture2D t = lwi.texture;
				
				if(lwi.logWindowItemSpawnPosition == LogWindowItemSpawnPosition.DEFAULT)
				{
					height -= (t.height + verticalSpacing);
					lwi.position.y = height;
				}
				
				// During the first 20% of life (1.8 of 9 seconds), the message is drawn fully
				// transparent whenever sin(age × 14) is negative, which makes it blink about every
				// 0.45 seconds.
				if (lwi.age / lwi.lifeTime < 0.2f)
				{
					
					if(Mathf.Sin(lwi.age * 14f) < -0)
						GUI.color = Vector4.zero;
 				}
 			
 			
			float scaleTwords = 0.75f;
			
			Texture2D scaleTexture = AMCore.Instance.libraries.airportGUI.warning_02;
			
			// The background is the smallest warning image whose width times 0.75 still covers the
			// text width. For example, text 120 wide against a 200-wide warning_01 (limit 150)
			// picks warning_01. A zero text width matches no range and falls through to
			// warning_04.
			if(lwi.textureSize.x > 0 && lwi.textureSize.x <= AMCore.Instance.libraries.airportGUI.warning_01.width * scaleTwords)
			{
				scaleTexture = AMCore.Instance.libraries.airportGUI.warning_01;
			}
			else if(lwi.textureSize.x > (AMCore.Instance.libraries.airportGUI.warning_01.width  * scaleTwords) && 
				lwi.textureSize.x <= (AMCore.Instance.libraries.airportGUI.warning_02.width  * scaleTwords))
			{
				scaleTexture = AMCore.Instance.libraries.airportGUI.warning_02;
			}
			else if(lwi.textureSize.x > (AMCore.Instance.libraries.airportGUI.warning_02.width * scaleTwords) && 
				lwi.textureSize.x <= (AMCore.Instance.libraries.airportGUI.warning_03.width * scaleTwords))
			{
				scaleTexture = AMCore.Instance.libraries.airportGUI.warning_03;
			}
			else
			{
				scaleTexture = AMCore.Instance.libraries.airportGUI.warning_04;
			}
			
			GUI.DrawTexture(new Rect(Screen.width / 2 - scaleTexture.width / 2, lwi.position.y, scaleTexture.width, scaleTexture.height), scaleTexture);
			
			// The text is centred on its rendered width and drawn 1% of the screen height below
			// the background's top.
			GUI.DrawTexture(new Rect(Screen.width / 2 - lwi.textureSize.x / 2, lwi.position.y + Screen.height / 100f, t.width, t.height), t); 
			
				// Age grows by at most 0.025 per OnGUI call, so a long frame cannot skip the blink
				// or end a message early.
				lwi.age += Mathf.Clamp(Time.deltaTime, 0f, 0.025f);
				
				if (lwi.age > lwi.lifeTime)
				{
					GRPCore.Instance.textureUtility.TryDestroySafely(ref t);
					
					t = null;
					lwi = null;
					logWindowItems.RemoveAt(i);
					// After an expired item is removed the pass ends, so messages not yet drawn
					// wait for the next OnGUI call.
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Every existing message texture is destroyed and the list is cleared first, so after a call
	/// only the new message is shown.
	/// </summary>
	public static void AddMessage(string s, LogWindowItemSpawnPosition logWindowItemSpawnPosition = LogWindowItemSpawnPosition.DEFAULT)
	{
		
		
		for (int i = 0; i < logWindowItems.Count; i++)
		{
			GRPCore.Instance.textureUtility.TryDestroySafely(ref logWindowItems[i].texture);
			
			logWindowItems[i].texture = null;
			logWindowItems[i] = null;
		}
		
		logWindowItems.Clear();
		
		
		int width = 0;
		int height = 0;
		
		Texture2D t = GRPCore.Instance.textureUtility.TextToTexture2D(s, out width, out height, Color.white, LCFontSize._22, LCFont.Noa, -1, true, true);
		
		Vector2 pos = Vector2.zero;
		// Only DEFAULT messages take an x from screenOffset, and their y is set on each OnGUI
		// pass; other spawn positions keep (0, 0).
		if(logWindowItemSpawnPosition == LogWindowItemSpawnPosition.DEFAULT)
		{
			pos = new Vector2(screenOffset.x, 0);
		}
		
		LogWindowItem liw = new LogWindowItem(s, t, pos, logWindowItemSpawnPosition);
		// The rendered width is kept for choosing and centring the background in OnGUI.
		liw.textureSize = new Vector2(width, height);
		
		logWindowItems.Add( liw);
		
		if (logWindowItems.Count > 3)
		{
			if(logWindowItems != null)
			{
				if(logWindowItems.Count > 0 && logWindowItems[0].texture != null)
				{
					GRPCore.Instance.textureUtility.TryDestroySafely(ref logWindowItems[0].texture);
					
					logWindowItems[0].texture = null;
					logWindowItems[0] = null;
					
					logWindowItems.RemoveAt(0);
				}
				}
			}
		}
}
