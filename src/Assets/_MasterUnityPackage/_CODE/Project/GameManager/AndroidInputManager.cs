using System.Collections;
using UnityEngine;

public class AndroidInputManager : UniqueMonoBehaviour
{
	// Update is called once per frame
	void Update()
	{
		
		if(Input.GetKeyUp(KeyCode.Menu))
		{
		}
		else if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(FlyAirplane.minigameEnabled) return;
			
			if(AMCore.Instance.store != null && AMCore.Instance.store.templateHelper != null && AMCore.Instance.store.templateHelper.isBusy) return;
			
			if (GRPCore.Instance.sceneTransitionManager.currentScene == SceneTransitionManager.GameScene.mainMenu)
			{
				BaseScreen screen = GRPCore.Instance.mainMenu.GetActiveScreen();
				
				if (screen != null)
				{
#if DebugMode
					if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("(Android) Back button - " + screen.GetType().FullName);
#endif
					
					if (screen is HomeScreen)
					{
					
						if (GRPCore.Instance.mainMenu.creditsContainer != null && GRPCore.Instance.mainMenu.creditsContainer.visible)
						{
							GRPCore.Instance.mainMenu.toggleCredits();
						}
                        else if (GRPCore.Instance.mainMenu.adPopup != null && GRPCore.Instance.mainMenu.adPopup.showing)
                        {
                            GRPCore.Instance.mainMenu.adPopup.Close();
                        }
                        else if (GRPCore.Instance.mainMenu.loginPopup != null && GRPCore.Instance.mainMenu.loginPopup.showing)
					    {
                            GRPCore.Instance.mainMenu.loginPopup.Close();   
					    }
						else if(GRPCore.Instance.mainMenu.choiceWindow == null || !GRPCore.Instance.mainMenu.choiceWindow.visible)
						{
							
							if(GRPCore.Instance.mainMenu.choiceWindow != null)
							{
								GRPCore.Instance.mainMenu.choiceWindow.close();
								
								GRPCore.Instance.mainMenu.choiceWindow.createChoice(DictionaryDeserializer.GetText("QuitAppChoiceWindowMsg", true), DictionaryDeserializer.GetText("CancelButton", true), DictionaryDeserializer.GetText("QuitButton", true), null, null, true, false, false);
								ChoiceWindow.OnChoiceMade += QuitAppChoise;
							}
							
						}
						else if(GRPCore.Instance.mainMenu.choiceWindow.justAMessage)
						{
#if DebugMode
							if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("(Android) Back button - Don't close choice window");
#endif
						}
						else
						{
							GRPCore.Instance.mainMenu.homeScreen.showGameStartBtns();
							GRPCore.Instance.mainMenu.choiceWindow.close();
						}
						
					}
					else if (screen is CheckinScreen)
					{
						// This will return the screen to the default state
						GRPCore.Instance.mainMenu.switchToScreen(typeof(HomeScreen));
					}
					else if (screen is BadgeScreen)
					{
						// This will return the screen to the default state
						GRPCore.Instance.mainMenu.switchToScreen(typeof(HomeScreen));
					}
					else if (screen is LeaderboardScreen)
					{
						// This will return the screen to the default state
						GRPCore.Instance.mainMenu.switchToScreen(typeof(HomeScreen));
					}
					else if (screen is PlanesScreen)
					{
						// This will return the screen to the default state
						GRPCore.Instance.mainMenu.switchToScreen(typeof(HomeScreen));
					}
					else if (screen is ScoreScreen)
					{
						// This will return the screen to the default state
						GRPCore.Instance.mainMenu.switchToScreen(typeof(HomeScreen));
					}
				}
			}
			else if(GRPCore.Instance.sceneTransitionManager.currentScene == SceneTransitionManager.GameScene.gameScene)
			{
                if (AMCore.Instance.hudManager.statsWindow != null && AMCore.Instance.hudManager.statsWindow.visible)
                {
                    AMCore.Instance.hudManager.statsWindow.Close();
                }
                else if (AMCore.Instance.hudManager.storePopup != null && AMCore.Instance.hudManager.storePopup.isCreated)
				{
					AMCore.Instance.hudManager.storePopup.Close();
				}
				else if(AMCore.Instance.hudManager.timelineScreen != null && AMCore.Instance.hudManager.timelineScreen.visible)
				{
					AMCore.Instance.hudManager.timelineScreen.hide();
				}
				else if(AMCore.Instance.routeWizard != null && AMCore.Instance.routeWizard.isEnabled)
				{
					AMCore.Instance.routeWizard.CancelWizard();
				}
                else if (AMCore.Instance.gameLayerManager != null && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport)
				{
                    if (AMCore.Instance.controllers.airportCamera != null && AMCore.Instance.controllers.airportCamera.cameraMode == CameraMode.PLACEMENT)
                    {
                        AirportHelper.UnselectEntity();
                    }
                    else
                    {
                        AMCore.Instance.hudManager.layerControlPanel.goToWorldView();
                    }
				}
                else if (AMCore.Instance.gameLayerManager != null && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
				{
					if(AMCore.Instance.hudManager.choiceWindow == null || !AMCore.Instance.hudManager.choiceWindow.visible)
					{
						
						if(AMCore.Instance.hudManager.choiceWindow != null)
						{
                            GameTime.Pause();
							AMCore.Instance.hudManager.choiceWindow.close();
							
							AMCore.Instance.hudManager.choiceWindow.createChoice(DictionaryDeserializer.GetText("BackMenuChoiceWindowMsg", true), DictionaryDeserializer.GetText("CancelButton", true), DictionaryDeserializer.GetText("SaveAndExitButton", true), null, null, true, false, false);
							ChoiceWindow.OnChoiceMade += SaveAndExit;
						}
						
					}
					else
					{
                        GameTime.Resume();
						AMCore.Instance.hudManager.choiceWindow.close();
					}
				}
			}
			else
			{
#if DebugMode
				if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("(Android) Back button - not in main menu nor in game");
#endif
			}
		}		
	}
	
	void QuitAppChoise(int choice)
	{
		ChoiceWindow.OnChoiceMade -= QuitAppChoise;
		if(choice == 2){
			GRPCore.Instance.mainMenu.choiceWindow.close();
			GRPCore.Instance.mainMenu.blackStage.visible = true;
			GRPCore.Instance.mainMenu.blackStage.alpha = 1;
			GRPCore.Instance.mainMenu.StartCoroutine(quitApplication());
		}else{
			GRPCore.Instance.mainMenu.blackStage.visible = false;
			GRPCore.Instance.mainMenu.choiceWindow.close();
			GRPCore.Instance.mainMenu.homeScreen.showGameStartBtns();
		}
	}
	
	IEnumerator quitApplication()
	{
		yield return new WaitForSeconds(0.1f);
		yield return new WaitForEndOfFrame();
		Application.Quit();
	}
	
	void SaveAndExit(int choice)
	{
		ChoiceWindow.OnChoiceMade -= SaveAndExit;
		if(choice == 2){
			GRPCore.Instance.sceneTransitionManager.GotoMainMenu();
		}else{
            GameTime.Resume();
			AMCore.Instance.hudManager.choiceWindow.close();
		}
	}


}
