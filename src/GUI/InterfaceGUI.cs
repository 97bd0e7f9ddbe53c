using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Repeating element2 d uses the material and tiles this to the screen (instead of stretching) 
/// </summary>
public class RepeatingElement2D : ColoredElement2D
{
		private static Material repeatingMaterial;
		public Vector2 textureScaling = Vector2.one;
		public Vector2 textureOffset = Vector2.zero;

		public RepeatingElement2D()
		{
				InitMaterial();
		}

		private void InitMaterial()
		{
				// Created once and shared by all instances, so later constructors reuse the first
				// material.
				if (repeatingMaterial != null)
				{
						return;
				}

				// Legacy shader source compiled at runtime. "Alphatest Greater 0.5" drops every
				// pixel whose texture alpha times _Color alpha is 0.5 or less, so fading through
				// DrawGUI's alpha cuts pixels off sharply rather than blending them.
				string shader = "Shader \"UnlitAlpha\" {     Properties     {         _Color (\"Main Color\", Color) = (1,1,1,1)         _MainTex (\"Base (RGB) Trans. (Alpha)\", 2D) = \"white\" { }     }     Category     {         ZWrite On         Alphatest Greater 0.5         Cull Off         SubShader         {             Pass             {                 Lighting Off                 SetTexture [_MainTex]                 {                     constantColor [_Color]                     Combine texture * constant, texture * constant                  }              }         }      } } ";

				repeatingMaterial = new Material(shader);
		}

		public override void DrawGUI(float posX, float posY, float alpha)
		{
				Rect sourceRect = new Rect(posX, posY, width, height);
				if (repeatingMaterial == null)
				{
						return;
				}
				// The element's own alpha is multiplied by the fade passed in.
				Color changedColor = new Color(color.r, color.g, color.b, color.a * alpha);
				repeatingMaterial.SetColor("_Color", changedColor);
				// The material is static and shared by every instance, so scale and offset must be
				// set right before each draw. Otherwise the values from whichever element drew
				// last would be used.
				repeatingMaterial.SetTextureScale("_MainTex", textureScaling);
				repeatingMaterial.SetTextureOffset("_MainTex", textureOffset);
				Graphics.DrawTexture(sourceRect, texture, repeatingMaterial);
		}

		/// <summary>
		/// Automatically calculates the number of repeats
		/// </summary>
		public void AutoCalcRepeat()
		{
				if (texture == null)
				{
						return;
				}
				// The float cast keeps the fraction: a width of 300 over a 64 px texture gives
				// 4.6875 repeats, where integer division would give 4. Max(1) means an element
				// smaller than its texture gets one squeezed copy instead of a cropped part.
				textureScaling = new Vector2(Mathf.Max(1, width / ((float)texture.width)), Mathf.Max(1, height / ((float)texture.height)));
		}
}

/// <summary>
/// Data for a nessage sent by an advisor 
/// </summary>
public class AdvisorData
{
		public delegate void clickDelegate();

		private string _text = null;
		private int _id = 0;
		private bool _importance = false; //false = laag, true = high
		private int _missionId; // The objective or mission that has generated this advisor message
		private string _title = null;
		private Boolean _isSucces = false;
		private Boolean _forceShow = false;
		public Boolean isRead = false;
		private Boolean _deletable;
		private Texture2D _picture = null;
		private clickDelegate _clickHandler = null;
		private TextAnchor _pictureAnchor;

		public AdvisorData(int advisorId, string title, string text, Boolean important, Boolean deletable = true, Texture2D picture = null, TextAnchor anchorPicture = TextAnchor.LowerLeft, clickDelegate clickhandler = null)
		{
				_text = text;
				_title = title;
				_id = advisorId;
				_importance = important;
				isRead = false;
				_deletable = deletable;
				_picture = picture;
				_clickHandler = clickhandler;
				_isSucces = false;
				_forceShow = false;
				_pictureAnchor = anchorPicture;
		}

		public int missionId
		{
				get { return _missionId; }
				set { _missionId = value; }
		}

		public string text
		{
				get { return _text; }
				set { _text = value; }
		}

		public string title
		{
				get { return _title; }
				set { _title = value; }
		}

		public int id
		{
				get { return _id; }
		}

		public Boolean importance
		{
				get { return _importance; }
				set
				{
						_importance = value;
				}
		}

		public Boolean deletable
		{
				get { return _deletable; }
		}

		public TextAnchor anchor
		{
				get { return _pictureAnchor; }
				set { _pictureAnchor = value; }
		}

		public Boolean isObjectiveSucces
		{
				get { return _isSucces; }
				set { _isSucces = value; }
		}

		public Boolean forcedShow
		{
				get { return _forceShow; }
				set { _forceShow = value; }
		}

		/// <summary>
		/// Returns the flattened title and text
		/// </summary>
		/// <returns></returns>
		public List<FlattenTextureData> elements()
		{
				List<FlattenTextureData> retList = new List<FlattenTextureData>();

				FlattenTextureData titleData = new FlattenTextureData(0, 0, _title, Color.blue, LCFont.Verdana, LCFontSize._32, TextAnchor.UpperLeft, -1, false);
				FlattenTextureData textData = new FlattenTextureData(0, 0, _text, Color.blue, LCFont.Verdana, LCFontSize._18, TextAnchor.UpperLeft, -1, false);
				retList.Add(titleData);
				retList.Add(textData);

				return retList;
		}

		public Texture2D picture
		{
				get { return _picture; }
				set { _picture = value; }
		}

		public void executeClick()
		{
				if (_clickHandler != null)
				{
						_clickHandler();
				}
		}

}

/// <summary>
/// Element 2 d of advisor elements 
/// </summary>
public class AdvisorElement
{
		private Element2D _button;
		private Element2D _advisor;
		private Vector2 _originalButPos;
		private Vector2 _originalAdvisorPos;
		private Vector2 _mouthPos;
		private int _id;

		//tweening
		private float xDiff;
		private float yDiff;
		private Boolean _tweening;
		private float _tweenTime;
		private float _currentTime;
		private Vector2 _endPos;

		public AdvisorElement(Texture2D button, Vector2 buttonPos, Texture2D advisor, Vector2 advisorPos, Vector2 mouthPosition, int id, Vector2 offset)
		{
				_originalButPos = buttonPos; // not used at the moment
				_originalAdvisorPos = advisorPos;
				_id = id;
				_mouthPos = mouthPosition;

				_button = new Element2D();
				_button.InitElement2D(Vector2.zero, button);
				_button.nameID = "advisorButton" + id;

				_advisor = new Element2D();
				_advisor.InitElement2D(advisorPos, advisor);
				_advisor.nameID = "advisor" + id;
				_advisor.visible = false;

				_button.visible = false;
				_tweening = false;

				//grow advisor by 10%
				float scaler = 1.1f;
				// Truncated to int: a width of 200 becomes 220, and 205 becomes 225. The offset is
				// applied after scaling.
				_advisor.width = (int)(_advisor.width * scaler);
				_advisor.height = (int)(_advisor.height * scaler);
				_advisor.x = (int)(_advisor.x + offset.x);
				_advisor.y = (int)(_advisor.y + offset.y);
		}

		public Element2D button
		{
				get { return _button; }
		}

		public Element2D advisor
		{
				get { return _advisor; }
		}

		public Vector2 mouthPosition
		{
				get { return _mouthPos; }
		}


		/// <summary>
		/// Tween the specified item to the target destination within the given amount of time in seconds
		/// </summary>
		/// <param name="destination">Destination.</param>
		/// <param name="seconds">Seconds.</param>
		public void tweenFromOriginalTo(Vector2 destination, float seconds)
		{
				_tweenTime = seconds;
				_tweening = true;
				_currentTime = 0;
				// Speed in units per second. seconds must be above zero, or the rates become
				// infinite or NaN. The rate is measured from the original position, not the
				// current one; the snap in update still lands exactly on destination.
				xDiff = (destination.x - _originalAdvisorPos.x) / seconds;
				yDiff = (destination.y - _originalAdvisorPos.y) / seconds;
				_endPos = destination;
		}


		/// <summary>
		/// Tween the specified item back to original position from a given position for a max of X seconds 
		/// </summary>
		/// <param name="position">Position</param>
		/// <param name="seconds">Seconds.</param>
		public void tweenToOriginalFrom(Vector2 position, float seconds)
		{
				_advisor.x = position.x;
				_advisor.y = position.y;
				_tweening = true;
				_currentTime = 0;
				_tweenTime = seconds;
				xDiff = (_originalAdvisorPos.x - position.x) / seconds;
				yDiff = (_originalAdvisorPos.y - position.y) / seconds;
				_endPos = _originalAdvisorPos;
		}

		public int id
		{
				get { return _id; }
		}

		public void update()
		{
				if (_tweening)
				{
						float deltaTime = Time.deltaTime;
						advisor.x += (deltaTime * xDiff);
						advisor.y += (deltaTime * yDiff);
						_currentTime += deltaTime;

						// Strict comparison. The last step may overshoot, and the snap to _endPos
						// corrects it.
						if (_currentTime > _tweenTime)
						{
								_tweening = false;
								_currentTime = 0;
								_advisor.x = _endPos.x;
								_advisor.y = _endPos.y;
						}
				}
		}

}

/// <summary>
/// Advisor button to show and hide the Advisors 
/// </summary>
public class AdvisorInterface : Element2D
{

		//new stuff
		private Element2D advisorBackground;
		private Element2D pictureContainer;
		private List<AdvisorElement> advisors;
		private AdvisorData _currentAdvise = null;
		private const string MESSAGE_PICTURE = "messagePicture";
		public Boolean showsWarning = false;
		public Element2D advisorHolder;
		public Element2D advisorAlert;
		public bool isOpen = false;
		private bool checkWhenClosed = true; // Temp to hack into the topick screen to Also check unread when closed
		private float openTimer = 0f;

		private int xPosCounter = 320;
		private int minimumParts = 25;
		private int balloonTextOffset = 25;
		private Vector2 posBubble = new Vector2(84, 91);

		public AdvisorInterface()
		{
				nameID = "advisorButtonsPanel";
				InitElement2D(new Vector2(0, 0), null);
				width = Screen.width;
				height = Screen.height;
				createAdvisors();
				for (int i = 0; i < advisors.Count; i++)
				{
						addChild(advisors[i].advisor);
				}
				createContentButtons();

				advisorHolder = new Element2D();
				advisorHolder.InitElement2D(Vector2.zero, null);


				advisorAlert = new Element2D();
				advisorAlert.InitElement2D(new Vector2(45, 0),
						AMCore.Instance.libraries.interfaceGUI.advisor_btn_exclamation);


				for (int i = 0; i < advisors.Count; i++)
				{
						advisorHolder.addChild(advisors[i].button);
						// The holder takes the size of the last button added.
						advisorHolder.height = (int)advisors[i].button.height;
						advisorHolder.width = (int)advisors[i].button.width;
				}

				advisorHolder.addChild(advisorAlert);
				advisorAlert.visible = false;
		}



		/// <summary>
		/// Create the content buttons.
		/// </summary>
		private void createContentButtons()
		{
				advisorBackground = new Element2D();
				advisorBackground.visible = false;
				advisorBackground.nameID = "advisorBackground";

				addChild(advisorBackground);

				pictureContainer = new Element2D();
				pictureContainer.nameID = MESSAGE_PICTURE;
		}



		/// <summary>
		/// Create the advisor elements
		/// </summary>
		private void createAdvisors()
		{
				Vector2 buttonPos = new Vector2(Screen.width - AMCore.Instance.libraries.airportGUI.advisorButtonBackground_big.width - 10, Screen.height / 8f);

				// Background width difference
				int backgDiffWidth = AMCore.Instance.libraries.airportGUI.advisorButtonBackground_big.width - AMCore.Instance.libraries.airportGUI.advisorButtonBackground.width;

				advisors = new List<AdvisorElement>();

				// The ids 1 and 2 must match AdvisorData.id and the "advisorButton"/"advisor" name
				// suffixes. handleAdvisorClick reports the advisor named "advisor2" as Pilot.
				advisors.Add(new AdvisorElement(
						AMCore.Instance.libraries.interfaceGUI.advisor_btn_build, new Vector2(buttonPos.x + backgDiffWidth, buttonPos.y + 70),
						AMCore.Instance.libraries.airportGUI.advisors["2"],
						new Vector3(500, 167), new Vector2(710, 340), 1, new Vector2(0f, 50f)));

				advisors.Add(new AdvisorElement(
						AMCore.Instance.libraries.interfaceGUI.advisor_btn_plane, new Vector2(buttonPos.x + backgDiffWidth, buttonPos.y + 130),
						AMCore.Instance.libraries.airportGUI.advisors["1"],
						new Vector3(500, 150), new Vector2(740, 345), 2, new Vector2(0f, 60f)));
		}

		/// <summary>
		/// Adds the warning
		/// </summary>
		/// <param name="advisorData">Advisor data.</param>
		public void addWarning(AdvisorData advisorData)
		{
				// Unlike addNewAdvise, this opens the bubble immediately instead of only showing a
				// button.
				showsWarning = true;
				_currentAdvise = advisorData;
				addTextToAdvisorBubble(advisorData);
		}

		/// <summary>
		/// Adds the new advise.
		/// </summary>
		/// <param name="advisorData">Advisor data.</param>
		public void addNewAdvise(AdvisorData advisorData)
		{
				_currentAdvise = advisorData;

				foreach (AdvisorElement ae in advisors)
				{
						// Only the button whose id matches stays visible. If no advisor has that
						// id, every button is hidden.
						ae.button.visible = false;
						if (ae.id == advisorData.id)
						{
								ae.button.visible = true;
								// The alert takes the visible button's name, so clicking it is
								// handled as a click on that advisor's button.
								advisorAlert.nameID = "advisorButton" + advisorData.id;
						}
				}
		}

		/// <summary>
		/// Adds the text to advisor bubble.
		/// </summary>
		/// <param name="advisorData">Advisor data.</param>
		private void addTextToAdvisorBubble(AdvisorData advisorData)
		{
				//check which advisor it is en show him
				AdvisorElement ae = advisors.Find(delegate (AdvisorElement item)
				{
						return item.id == advisorData.id;
				});

				// Every figure is hidden and time resumed first, so only the matching advisor is
				// shown afterwards.
				hideAdvisors();
				if (!advisorBackground.visible || showsWarning)
				{
						if (advisorData != null)
						{
								if (ae != null)
								{
										ae.advisor.visible = true;


										createAdvisorWindow(advisorData, ae.mouthPosition, balloonTextOffset, AMCore.Instance.libraries.airportGUI.message_counter.height);
								}
								isOpen = true;
								// Game time stays paused while the bubble is open. hideAdvisors
								// resumes it.
								GameTime.Pause();
						}
						else
						{
								GameTime.Resume();
						}
				}
		}



		/// <summary>
		/// Creates the advisor window.
		/// </summary>
		/// <param name="data">Data.</param>
		/// <param name="mouthPos">Mouth position.</param>
		/// <param name="_X">The x coordinate where the text is placed</param>
		/// <param name="_Y">The y coordinate where the text is placed</param>
		private void createAdvisorWindow(AdvisorData data, Vector2 mouthPos, int _X, int _Y)
		{
				GRPCore.Instance.simpleAudioManager.Play(2, "AdvisorPopupSound", 0.5f);

				List<FlattenTextureData> datas = new List<FlattenTextureData>();

				FlattenTextureData titleData = new FlattenTextureData(
						_X, _Y, data.title, ColorHelper.HexToColor("17a0db"),
						LCFont.Noa, LCFontSize._32, TextAnchor.UpperLeft);
				FlattenTextureData textData = new FlattenTextureData(
						_X, _Y, data.text, ColorHelper.HexToColor("17a0db"),
						LCFont.Verdana, LCFontSize._18, TextAnchor.UpperLeft, 440);

				datas.Add(titleData);
				datas.Add(textData);


				// The labels are measured before positioning because the picture and the text
				// placement depend on these sizes.
				int headerHeight = (int)GRPCore.Instance.textureUtility.CalcLabelRect(datas[0]).height;
				int textHeight = (int)GRPCore.Instance.textureUtility.CalcLabelRect(datas[1]).height;
				int textWidth = (int)GRPCore.Instance.textureUtility.CalcLabelRect(datas[1]).width;
				int picOffset = 10;  // Ballon text offset without text but with picture
				float picYplus = 0;

				if (data.picture != null)
				{
						picYplus += picOffset + data.picture.height;

						// Default anchor placement = left around the title
						Vector2 picPos = new Vector2(_X, _Y);
						// A lower picture starts below the title and text, with picOffset gaps.
						// Example: header 40, text 100, _Y 30 gives 40 + 10 + 100 + 10 + 30 = 190.
						int picTextYPos = headerHeight + picOffset + textHeight + picOffset + _Y;
						// Centred on the top bubble piece. Example: a top 400 wide and a picture
						// 120 wide give 140.
						int centerHorPicPos = AMCore.Instance.libraries.airportGUI.message_top.width / 2 - data.picture.width / 2;
						// Aligns the picture's right edge with the right edge of the text.
						int rightHorPicPos = _X + textWidth - data.picture.width;

						// landscape test
						if (data.picture.width > textWidth)
						{
								if (data.anchor == TextAnchor.LowerLeft || data.anchor == TextAnchor.LowerRight)
								{
										data.anchor = TextAnchor.LowerCenter;
								}
								if (data.anchor == TextAnchor.UpperLeft || data.anchor == TextAnchor.UpperRight)
								{
										data.anchor = TextAnchor.UpperCenter;
								}
						}

						switch (data.anchor)
						{
								case TextAnchor.LowerCenter:
										picPos = new Vector2(centerHorPicPos, picTextYPos);
										break;
								case TextAnchor.LowerLeft:
										picPos = new Vector2(_X, picTextYPos);
										break;
								case TextAnchor.LowerRight:
										picPos = new Vector2(rightHorPicPos, picTextYPos);
										break;
								case TextAnchor.UpperCenter:
										picPos = new Vector2(centerHorPicPos, _Y);
										// Upper anchors push the title down by picOffset. Lower
										// anchors leave the text where it is.
										titleData.y += picOffset;
										break;
								case TextAnchor.UpperLeft:
										picPos = new Vector2(_X, _Y);
										titleData.y += picOffset;
										break;
								case TextAnchor.UpperRight:
										picPos = new Vector2(rightHorPicPos, _Y);
										titleData.y += picOffset;
										break;
								// The middle and other anchors are placed like UpperCenter.
								default:
										picPos = new Vector2(centerHorPicPos, _Y);
										titleData.y += picOffset;
										break;
						}

						pictureContainer.InitElement2D(picPos, data.picture);
						pictureContainer.visible = true;
				}
				else
				{
						pictureContainer.visible = false;
				}

				// This must run after the switch so the text follows any picOffset shift of the
				// title.
				textData.y = titleData.y + headerHeight + picOffset;


				// The picture height is counted for every anchor. Example: picture 100 (+10), text
				// at y 80 with height 120 gives 310.
				float dataHeigth = picYplus + textData.y + textHeight;

				createBubbleBackground(datas, mouthPos, dataHeigth);
		}

		/// <summary>
		/// Create the bubble background element 
		/// </summary>
		/// <param name="dataParts">data parts to add to the window</param>
		private void createBubbleBackground(List<FlattenTextureData> dataParts, Vector2 mouthPos, float dataHeigth)
		{
				// remove the previous background
				if (advisorBackground.texture != null)
				{
						// Each bubble is a newly flattened Texture2D. Unity objects are not
						// collected automatically, so without this every opened bubble would leave
						// a texture behind.
						GameObject.Destroy(advisorBackground.texture);
				}



				/*
				 *  BACKGROUND BUBBLE COMPOSITION	
				 */
				// Get heights
				int topPartHeight = AMCore.Instance.libraries.airportGUI.message_top.height;
				int centerPartHeight = AMCore.Instance.libraries.airportGUI.message_centre.height;
				int buttomHeight = AMCore.Instance.libraries.airportGUI.message_buttom.height;


				// Calculate the number of parts
				int parts = (int)Mathf.CeilToInt((dataHeigth - balloonTextOffset - topPartHeight) / (centerPartHeight));
				if (minimumParts > parts)
				{
						// Default minimal height parts
						parts = minimumParts;
						// When the minimum applies, dataHeigth is recomputed from the strip count,
						// because the bottom piece is placed from dataHeigth rather than from the
						// text height.
						dataHeigth = parts * centerPartHeight + topPartHeight + balloonTextOffset;
				}

				// Calculation total height
				int totalHeight = balloonTextOffset + topPartHeight + (centerPartHeight * parts) + buttomHeight;



				// Calculate total background Widht
				int totalWidth = AMCore.Instance.libraries.airportGUI.message_pijl.width + AMCore.Instance.libraries.airportGUI.message_centre.width;




				//Create len texture arrays
				List<FlattenTextureData> reCreatedTextureDatas = new List<FlattenTextureData>();

				// add triangle
				FlattenTextureData arrow = new FlattenTextureData((int)mouthPos.x - AMCore.Instance.libraries.airportGUI.message_pijl.width - (int)posBubble.x
						, (int)mouthPos.y - (int)(AMCore.Instance.libraries.airportGUI.message_pijl.height / 2) - (int)posBubble.y,
						AMCore.Instance.libraries.airportGUI.message_pijl, 1.0f);

				// Add the background topPart
				FlattenTextureData topPart = new FlattenTextureData(0, balloonTextOffset,
						AMCore.Instance.libraries.airportGUI.message_top, 1.0f);

				// Add the background buttomPart
				FlattenTextureData buttom = new FlattenTextureData(0, (int)dataHeigth + balloonTextOffset - buttomHeight,
						AMCore.Instance.libraries.airportGUI.message_buttom, 1.0f);

				reCreatedTextureDatas.Add(arrow);
				reCreatedTextureDatas.Add(topPart);
				reCreatedTextureDatas.Add(buttom);

				//Redo the centerparts 
				for (int i = 0; i < parts; i++)
				{
						FlattenTextureData centerPart = new FlattenTextureData(0, balloonTextOffset + topPartHeight + (centerPartHeight * i),
								AMCore.Instance.libraries.airportGUI.message_centre, 1.0f);

						reCreatedTextureDatas.Add(centerPart);
				}

				// Add the text to the texture data array
				for (int i = 0; i < dataParts.Count; i++)
				{
						reCreatedTextureDatas.Add(dataParts[i]);
				}

				//Merge the texure
				Texture2D newBackground = GRPCore.Instance.textureUtility.FlattenTexture(
						totalWidth, totalHeight, reCreatedTextureDatas.ToArray<FlattenTextureData>());

				//override the container
				if (advisorBackground.contains(pictureContainer))
				{
						advisorBackground.removeChild(pictureContainer, false);
				}
				advisorBackground.InitElement2D(posBubble, newBackground);
				advisorBackground.addChild(pictureContainer);
				advisorBackground.visible = true;
		}

		public Element2D advisorButton()
		{
				return advisorBackground;
		}

		/// <summary>
		/// Handles the advisor click event
		/// </summary>
		/// <param name="buttonName">Name of the clicked button.</param>
		public Boolean handleAdvisorClick(String buttonName = null)
		{
				Boolean retVal = false;

				if (buttonName != null)
				{
						GRPCore.Instance.simpleAudioManager.Play(2, "GenericButton");

						// Check which advisor has been clicker
						if (buttonName.Contains("advisorButton"))
						{
								AdvisorElement ae = advisors.Find(delegate (AdvisorElement item)
								{
										return item.button.nameID == buttonName;
								});

								// Get the type of advisor (Pilot or Mechanic)
								string advisorType = "Mechanic";
								if (ae != null && ae.advisor.nameID == "advisor2") // Only checks for the two known advisors, this should check for the series ID
										advisorType = "Pilot";

								// Check if the task / subtask still is the same                
								Objective currentObjective = AMCore.Instance.objectiveManager.getCurrentObjective();
								SubObjective currentSubObjective = AMCore.Instance.objectiveManager.getCurrentSubObjective();
								if (currentObjective != null && currentSubObjective != null)
								{
										AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Advisor", advisorType + ": "
												 + currentObjective.year + " - " + currentSubObjective.task);
								}

								// Games is paused, this is a way to check if the reset confirmation dialog has been closed or not
								// If the confirmatio dialog is closed the advisor should appear again
								if (ae != null && GameTime.IsPaused == false)
								{
										// close the advisor fesntwer temporally if it is open
										if (isOpen)
										{
												closeClicked();
										}
										addTextToAdvisorBubble(_currentAdvise);

										// if the checkWhenClosed = false then the advisor will not check unread messages when closed
										//  Generally the advise is checked as read when attention has been given to the advise, not when closed as it is
										// currently this way because of low coding.
										if (checkWhenClosed == false)
										{
												AdvisorManager.Instance.clickedAdvisor = ae.id;
										}
								}
								retVal = true;
						}
						else
						{
								switch (buttonName)
								{
										case MESSAGE_PICTURE:
												// The picture's handler runs before the close, while
												// _currentAdvise is still set.
												_currentAdvise.executeClick();
												closeClicked();
												retVal = true;
												break;

										// Any other named click closes an open bubble but returns
										// false, so the caller can still handle it.
										default:
												if (advisorBackground.visible)
												{
														closeClicked();
												}
												break;
								}
						}
				}
				else
				{
						// A null name counts as a click outside the panel.
						if (advisorBackground.visible)
						{
								closeClicked();
						}
				}
				// True only when an advisor button or the picture was hit.
				return retVal;
		}



		/// <summary>
		/// Closeds the advisor that is currently open (if any)
		/// </summary>
		private void closeClicked()
		{
				// openTimer only resets on a completed close, and update adds to it every frame. A
				// close within one second of the previous one is therefore ignored.
				if ((isOpen == true) && (openTimer > 1.0f))
				{
						// Closing is refused while the timeline screen or the store popup is up,
						// so game time stays paused.
						if (AMCore.Instance.hudManager.timelineScreen.visible == false)
						{
								if (AMCore.Instance.hudManager.storePopup.isCreated == false)
								{
										hideAdvisors();
										sendMessageToObjectiveManager();
										showsWarning = false;
										if (checkWhenClosed)
										{
												// checkWhenClosed is true here, so closing the
												// bubble reports its advisor as clicked.
												AdvisorManager.Instance.clickedAdvisor = _currentAdvise.id;
										}
										isOpen = false;
										// close any objective that might be open...
										AMCore.Instance.objectiveManager.setObjectiveDone(-1);
										openTimer = 0.0f;
								}
						}
				}
		}

		/// <summary>
		/// Sends the message to objective manager about which message is read
		/// </summary>
		private void sendMessageToObjectiveManager()
		{
				if (!_currentAdvise.isObjectiveSucces)
				{
						// Success messages are not marked read, but the close is reported for
						// every message.
						AMCore.Instance.objectiveManager.objectiveIsRead(_currentAdvise.missionId);
				}
				AMCore.Instance.objectiveManager.closeAdvisorScreen(_currentAdvise.missionId);
		}

		/// <summary>
		/// Hides all advisor bubbles regardless of opened or not
		/// </summary>
		public void hideAdvisors()
		{
				// Resumes time unconditionally, even when no bubble was open.
				GameTime.Resume();
				advisorBackground.visible = false;
				for (int i = 0; i < advisors.Count; i++)
				{
						advisors[i].advisor.visible = false;
				}
		}

		/// <summary>
		/// Adjusts the ballon position.
		/// </summary>
		/// <param name="xPos">X position.</param>
		/// <param name="yPos">Y position.</param>
		private void adjustBallonPosition(float xPos, float yPos)
		{
				advisorBackground.x = xPos - advisorBackground.width;
				advisorBackground.y = yPos - advisorBackground.height + 30; // 30 = breedte ballon triangle				
		}


		/// <summary>
		/// The updat function used to update time sensitive aspects of the advesiors gui.  This function is called every frame
		/// </summary>
		public void update()
		{
				for (int i = 0; i < advisors.Count; i++)
				{
						advisors[i].update();
				}
				openTimer += Time.deltaTime;
		}


		public Boolean isShowingText()
		{
				return advisorBackground.visible;
		}

		internal void showAlert(bool p)
		{
				advisorAlert.visible = p;
		}
}

/// <summary>
/// Advisor manager for the advisor guis
/// </summary>
class AdvisorManager
{

		private List<AdvisorData> _advisorAdvises;
		public static short numberOfAdvisors = 3;

		private AdvisorInterface _advisorScreen;
		private static AdvisorManager _instance;
		public int clickedAdvisor = 0;

		public AdvisorManager()
		{
		}

		public static AdvisorManager Instance
		{
				get
				{
						// Built and initialised on first access.
						if (_instance == null)
						{
								_instance = new AdvisorManager();
								_instance.init();
						}
						return _instance;
				}
		}

		/// <summary>
		/// Reinitializes the advisors
		/// </summary>
		public void ResetToIdentity()
		{
				// This builds a new AdvisorInterface and list. References obtained earlier still
				// point to the old ones.
				init();
		}

		/// <summary>
		/// Initializes the advisors
		/// </summary>
		public void init()
		{
				_advisorAdvises = new List<AdvisorData>();
				_advisorScreen = new AdvisorInterface();
		}

		public AdvisorInterface makeButtonpanel()
		{
				return _advisorScreen;
		}

		/// <summary>
		/// Returns the gui advisor interface
		/// </summary>
		/// <returns></returns>
		public AdvisorInterface advisorInterface()
		{
				return _advisorScreen;
		}

		/// <summary>
		/// Adds the advise.
		/// </summary>
		/// <param name="advise">Advise.</param>
		public void addAdvise(AdvisorData advise, int missionId = -1)
		{
				// -1 keeps the missionId the advise already has.
				if (missionId != -1) advise.missionId = missionId;
				_advisorAdvises.Add(advise);
				_advisorScreen.addNewAdvise(advise);
		}

		/// <summary>
		/// Adds the warning.
		/// </summary>
		/// <param name="advise">Advise.</param>
		public void addWarning(AdvisorData advise)
		{
				// Warnings are dropped while a world event is present.
				if (AMCore.Instance.worldEvents.manager.CheckEventPresent() == true)
				{
						return;
				}

				_advisorScreen.addWarning(advise);
		}

		public void showAdviceWithId(int id, Boolean isSuccessMessage = false)
		{
				return;
		}

		public void updateAdviseText(int missionId, string title, string text, Texture2D picture = null)
		{
				return;
		}

		public void handleForceShow()
		{
				return;
		}

		public void checkUnread(bool forceUpdate = false)
		{
				return;
		}

		public List<AdvisorData> getAdvises()
		{
				// A non-empty list is returned as a sorted copy. An empty list is returned as the
				// manager's own list.
				if (_advisorAdvises.Count != 0)
				{
						List<AdvisorData> advises = new List<AdvisorData>(_advisorAdvises);
						// eerst uitzoeken welke belangrijk zijn
						advises.Sort(delegate (AdvisorData a, AdvisorData b)
						{
								// Non-success entries sort before success ones, then unimportant
								// before important. Reverse then puts success messages first, then
								// important ones. List.Sort does not keep the order of equal
								// entries.
								if (a.isObjectiveSucces != b.isObjectiveSucces)
								{
										return a.isObjectiveSucces ? 1 : -1;
								}
								if (a.importance != b.importance)
								{
										return a.importance ? 1 : -1;
								}
								return 0;
						});
						advises.Reverse();
						return advises;
				}
				else
				{
						return _advisorAdvises;
				}
		}

		public void deleteAdvise(AdvisorData advise)
		{
				_advisorAdvises.Remove(advise);
		}

		public AdvisorData getAdvisById(int adviseID)
		{
				// Matches on missionId, not on id.
				return _advisorAdvises.Find(delegate (AdvisorData item)
				{
						return item.missionId == adviseID;
				});
		}

		public void deleteAllAdvises()
		{
				_advisorAdvises.Clear();
		}
}
