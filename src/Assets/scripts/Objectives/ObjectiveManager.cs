using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectiveManager : MonoBehaviour
{
	
	
	/////////////////////////////////////
	// Logic											//
	/////////////////////////////////////
	
	
	public ObjectiveContent objectiveContent;
	public bool freeToPlay = false;
	public bool freeToPlayAwardsGiven = false;
	public bool isInited = false;
	public float bankruptcyAmount = 0;
	
	void resetAllObjectives ()
	{
		removeListenersFromObjectives ();
		objectiveContent = new ObjectiveContent ();
	}
	
	void Awake ()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		init ();
	}
	
	void OnDestroy ()
	{
		if (AMCore.Instance.inventoryData != null) {
			AMCore.Instance.inventoryData.OnCreditsChanged -= onCreditChanged;
		}
	}
		
	// first initialization
	void init ()
	{
		AMCore.Instance.inventoryData.OnCreditsChanged += onCreditChanged;
		
		resetAllObjectives ();
		
		if (AMCore.Instance.worldPopulator != null) {
			if (AMCore.Instance.worldPopulator.IsComplete) {
				initObjectivesAndListeners ();
			} else {
				AMCore.Instance.worldPopulator.OnWorldPopulated += OnWorldPopulated;
			}
		}
	}
	
	void giveFreeToPlayStartRewards ()
	{
		AMCore.Instance.inventoryData.changeCredits (150000, true, ChangeCreditsType.generic, 2014);		
	}
	
	void OnWorldPopulated (System.Object sender)
	{
		AMCore.Instance.worldPopulator.OnWorldPopulated -= OnWorldPopulated;
		initObjectivesAndListeners ();
	}
	
	private void initObjectivesAndListeners ()
	{
		if (isInited) {
			return;
		}
		// add listeners to all objectives
		for (int i = 0; i < objectiveContent.objectives.Count; i++) {
			objectiveContent.objectives [i].OnObjectiveDone += OnObjectiveDone;
		}
		
		AMCore.Instance.gameLayerManager.OnEnterGameLayer += OnEnterGameLayer;
		
		isInited = true;
	}
	
	
	private void removeListenersFromObjectives ()
	{
		if (objectiveContent != null) {
			for (int i = 0; i < objectiveContent.objectives.Count; i++) {
				objectiveContent.objectives [i].OnObjectiveDone -= OnObjectiveDone;
			}
		}
		AMCore.Instance.gameLayerManager.OnEnterGameLayer -= OnEnterGameLayer;
		isInited = false;
	}
	
	void initDependentVisualElements ()
	{
		ObjectiveBar objBar = AMCore.Instance.hudManager.topbar.objectiveBar;
		if (objBar != null) {
			objBar.UpdateObjectiveBar (getCurrentObjective ());
		}
		
		TimelineScreen tmScreen = AMCore.Instance.hudManager.timelineScreen;
		if (tmScreen != null && getCurrentObjective ().done) {
			AMCore.Instance.hudManager.checklist.setObjectiveDone ();
		}
	}
	
	public ObjectiveSaveData GetSaveData ()
	{
		ObjectiveSaveData savedData = new ObjectiveSaveData ();
		savedData.freeToPlay = freeToPlay;
		savedData.freeToPlayAwardsGiven = freeToPlayAwardsGiven;
		savedData.objectives = objectiveContent.objectives;
		
		return savedData;
	}
	
	public bool SetSaveData (ObjectiveSaveData savedData, out string errorString)
	{
		// restore member variables
		this.freeToPlay = savedData.freeToPlay;
		this.freeToPlayAwardsGiven = savedData.freeToPlayAwardsGiven;
		
		// reset objectives
		resetAllObjectives ();
		PersistenceHelper.MigrateSavableFields (savedData.objectives, objectiveContent.objectives, true, out errorString);
		
		initObjectivesAndListeners ();
		Objective currObj = getCurrentObjective ();
		if (currObj != null) {
			currObj.active = true;	
			if (currObj.completed) {
			}
		}
		CheckBankrupty ();
		initDependentVisualElements ();
		if (DebugMaster.LOGS_LEVEL >= 2) {
			UnityEngine.Debug.LogWarning ("[Done SetSaveData]");
		}
		
		return true;
	}
	
	private void OnEnterGameLayer (GameLayerType currentGameLayer)
	{
		switch (currentGameLayer) {
		case GameLayerType.airport:
			setObjectiveDone (-1);		
			break;
		case GameLayerType.world:
			setObjectiveDone (-1);		
			break;
		default:
			break;
		}
	}
	
	public void activateStartObjectives (bool freeToPlay)
	{
		this.freeToPlay = freeToPlay;
		freeToPlayAwardsGiven = false;
		
		if (freeToPlay) {
			giveFreeToPlayStartRewards ();
			freeToPlayAwardsGiven = true;
		}
		
		// activate top bar
		AMCore.Instance.hudManager.activateTopbar ();
		
		foreach (Objective obj in objectiveContent.objectives) {
			obj.checkIfActivateAtStart();
		}
	}

	public void SwitchGamemode() {		
		this.freeToPlay = !freeToPlay;
		AMCore.Instance.hudManager.activateTopbar ();
		
	}
	
	// this method should be called each time a subcondition is checked
	// it checks whether or not a objective is complete
	public void autoCheckInvoke() {
		if(!isInited) {
			return;
		}

		setObjectiveDone ();
	}
	
	public void objectiveIsRead (int objID) {
		for (int i = 0; i < objectiveContent.objectives.Count; i++) {
			if (objectiveContent.objectives [i].ID == objID && objectiveContent.objectives [i].done) {
				objectiveContent.objectives [i].deactivate ();
			}
		}
	}
	
	public Objective getObjectiveByID(int objID) {
		Objective result = null;
		for (int i = 0; i < objectiveContent.objectives.Count; i++) {
			if (objectiveContent.objectives [i].ID == objID) {             
				result = objectiveContent.objectives [i];
			}
		}
		return result;
	}
	
	public void closeAdvisorScreen (int objID) {
	}
	
	public void tapChecklistScreen (int objID) {
	}
	
	private void forceCompleteSubobjectivesWithType (PlayerObjectiveType playerObjectiveType, int objID = -1)
	{
		List<Objective> objectivesToCheck = new List<Objective> ();
		
		if (objID > -1) {
			Objective objective = getObjectiveByID (objID);
			if (objective != null) {
				objectivesToCheck.Add (objective);
			}
        } else {
            Utils.LogError("No ID given!");
        }
		
		bool needsChecking = false;
		
		for (int objsIndex = 0; objsIndex < objectivesToCheck.Count; objsIndex ++) {
			// check objectives
			if (objectivesToCheck [objsIndex].active && !objectivesToCheck [objsIndex].done) {
				List<SubObjective> subobjs = objectivesToCheck [objsIndex].subobjectives;
				
				for (int subObjIndex = 0; subObjIndex < subobjs.Count; subObjIndex++) {
					if (subobjs [subObjIndex].objective == playerObjectiveType) {
						subobjs [subObjIndex].done = true;
						needsChecking = true;
					}
				}
			}
		}
		
		if (needsChecking) {
			autoCheckInvoke ();
		}
	}
	
	
	// explanation: it can be that the objective is checked on subobjectives.
	// when it's also been set on done by a bubble or something, it will also be completed then
	public bool objectiveIsDone (Objective obj)
	{
		if (!freeToPlay) {
			// it's needed to check it here. Else, when a bubble completes the obj the game will change
			obj.checkSubObjectives ();
		}
		
		if (obj.completed) {
			return true;
		}
		return false;
	}
	
	// when index is 0 or above, the objective will be checked, else all active objectives are checked
	internal void setObjectiveDone(int index = -1)
	{
		// loops through all objectives and sees which are valid. It doesn't break after one is finnished, since more could be completed at the same time
		if (index < 0) {
			List<Objective> activeObjectives = objectiveContent.objectives.FindAll(delegate(Objective item){ return item.active; });
			for (int i = 0; i < activeObjectives.Count; i++) {
				if (objectiveIsDone (activeObjectives [i]) && !activeObjectives [i].done) {
					activeObjectives [i].done = true;
				}
			}
		}
	}
	
	private void OnObjectiveDone (string action, int ID)
	{
		if (action == "done") {
			for (int i = 0; i < objectiveContent.objectives.Count; i++) {
				if (objectiveContent.objectives [i].ID == ID && !objectiveContent.objectives [i].active)
				{
					objectiveContent.objectives [i].active = true;
					ScoreManager.Instance.addPoints ("years_unlocked");
				}
			}
		}
	}
	
	public Objective getCurrentObjective ()
	{
		if (objectiveContent == null) {
			if (DebugMaster.LOGS_LEVEL >= 1) {
				UnityEngine.Debug.LogError ("getCurrentObjective ERROR: objectiveContent NULL");
			}
			return null;
		}
		
		if (objectiveContent.bankruptcy != null && objectiveContent.bankruptcy.active) {
			return objectiveContent.bankruptcy;
		}
		
		Objective obj = objectiveContent.objectives.Find (delegate(Objective item) { return item.active; });
		
		if (obj == null) {
			if (objectiveContent.objectives == null) {
				if (DebugMaster.LOGS_LEVEL >= 1) {
					UnityEngine.Debug.LogError ("getCurrentObjective ERROR: objectiveContent.objectives NULL");
				}
				return null;
			}
			if (objectiveContent.objectives.Count == 0) {
				if (DebugMaster.LOGS_LEVEL >= 1) {
					UnityEngine.Debug.LogError ("getCurrentObjective ERROR: objectiveContent.objectives.Count == 0");
				}
				return null;
			}
			
			
			List<Objective> allObjectivesWithDone = objectiveContent.objectives.FindAll (delegate(Objective item) { return item.done; });
			if (allObjectivesWithDone == null) {
				if (DebugMaster.LOGS_LEVEL >= 1) {
					UnityEngine.Debug.LogError ("getCurrentObjective ERROR: obj NULL");
				}
				return null;
			}
				
			if (allObjectivesWithDone.Count == 0) {
				// no done objectives, so return the first objective			
				return objectiveContent.objectives [0];
			}
			// return last done objective
			
			obj = allObjectivesWithDone [allObjectivesWithDone.Count - 1];
		}
		
		return obj;
	}
	
	public SubObjective getCurrentSubObjective ()
	{
		SubObjective subobj = null;
		List<SubObjective> subs = getCurrentObjective ().subobjectives;
		for (int i = 0; i < subs.Count; i++) {
			if (!subs [i].done) {
					subobj = subs [i];
					break;
			}
		}
		return subobj;
	}
	
	public Objective getPreviousObjective ()
	{
		int i = objectiveContent.objectives.Count;
		while (--i > -1) {
			if (objectiveContent.objectives [i].done) {
				return objectiveContent.objectives [i];
			}
		}
		return getCurrentObjective ();
	}
	
#region NEW
	
	/////////////////////////////////////
	// New Testing grounds							//
	/////////////////////////////////////
	
	
	private void onCreditChanged (InventoryData inventory, int amount, ChangeCreditsType type)
	{
		CheckBankrupty ();
		
		int credits = inventory.Credits;
		int newCredits = credits - amount;
		
		bool oldValue = enoughMoneyToUnlockYear (newCredits);
		bool newValue = enoughMoneyToUnlockYear ();
		
		// check if the amount of credtis has changed too. If so: reset the unlock button
		if (oldValue && !newValue || !oldValue && newValue) {
			// set the unlockbutton to enabled/disabled
			AMCore.Instance.hudManager.checklist.updateUnlockButton ();
		}
		
		// continue playing
		// if you don't have enough money, open. If you just got money, close it too (so if you play normally with enough credits it doesn't open)
		// if we're playing freetoplay, but are NOT bankrupt
		if (freeToPlay && !objectiveContent.bankruptcy.active) {
			if(!oldValue && newValue && !AMCore.Instance.hudManager.checklist.isOpen) {
				AMCore.Instance.hudManager.checklist.open(false);
			}
			else if(!newValue && oldValue && AMCore.Instance.hudManager.checklist.isOpen) {
				AMCore.Instance.hudManager.checklist.close(false);
			}
		}
	}
	
	private void CheckBankrupty ()
	{
		if (!objectiveContent.bankruptcy.active && AMCore.Instance.inventoryData.Credits < 0) {
				bankruptcyAmount = 0f;
				// get the inventory airplanes
				foreach (String plane in AMCore.Instance.inventoryData.Airplanes) {
					// get sharedinfo.
					string planeName = plane;
					AirplaneSharedInfo info = AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo.Find (
						delegate(AirplaneSharedInfo item) {
							return item.Key == planeName;
						});
					
					if (info != null) {
						bankruptcyAmount += (info.Price * AMCore.Instance.settings.financial.AirplaneSellPercentage);
					}
				}

				// get the uploaded airplanes
				foreach (AirplaneWO plane in AMCore.Instance.worldData.airplanes) {
					// get sharedinfo
					bankruptcyAmount += (plane.mySharedInfo.Price * AMCore.Instance.settings.financial.AirplaneSellPercentage);
				}
				
				// if the amount the player owes is more than a 4th of the maximal sellprice he can get, activate bankruptcy
				if (AMCore.Instance.inventoryData.Credits < -(bankruptcyAmount / 4)) {
					AMCore.Instance.objectiveManager.activateBankruptcy ();
				}
		} else if (objectiveContent.bankruptcy.active && AMCore.Instance.inventoryData.Credits > 0) {
			disableBankruptcy ();
		}
	}
	
	public void activateBankruptcy ()
	{
		if (DebugMaster.LOGS_LEVEL >= 3) {
			UnityEngine.Debug.Log ("Objective bankrupty is activated");
		}
		objectiveContent.bankruptcy.resetObjective ();
		// remember which objective the bankruptcy objective should return to, so you don't lose progress
		objectiveContent.bankruptcy.unlocksObjective = new int[]{
			getCurrentObjective ().ID
		};
		// reset the year too
		objectiveContent.bankruptcy.year = getCurrentObjective ().year;
		
		// activate the objective
		objectiveContent.bankruptcy.active = true;
		// listen to when it's done
		objectiveContent.bankruptcy.OnObjectiveDone += OnObjectiveDone;
	}
	
	public void disableBankruptcy ()
	{
		if(DebugMaster.LOGS_LEVEL >= 3) {
			UnityEngine.Debug.Log("Objective bankrupty is over");
		}

		Objective nextObj = objectiveContent.objectives.Find (delegate(Objective item) { return item.ID == objectiveContent.bankruptcy.unlocksObjective [0]; });
		
		// deactivate the objective
		objectiveContent.bankruptcy.active = false;
		
		// (re-)activate the original objective
		if (nextObj != null) {
			nextObj.active = true;
			
			if (getCurrentObjective ().done) {
				AMCore.Instance.hudManager.checklist.setObjectiveDone ();
			}
		}
	}
	
	internal void checkNextObjective (bool force = false)
	{
		Objective currentObjective = getCurrentObjective ();
		if (currentObjective.completed || force) {
			currentObjective.checkNextObjective (true);
		}
	}
	
	internal RewardType checkRewardType (Objective obj = null)
	{
		Objective objDone;
		if (obj == null) {
			objDone = getCurrentObjective ();
		} else {
			objDone = obj;
		}
		
		RewardType reward = RewardType.none;
		
		if (objDone.rewardData != null) {
			foreach (Reward rew in objDone.rewardData.rewards) {
				// Credit should always be the first one if there are multiple
				if (reward == RewardType.none && rew.type == RewardType.credits) {
					reward = RewardType.credits;
				}
				// if the RewardType isn't credit, this is always the reward to display
				if (rew.type != RewardType.credits) {
					reward = rew.type;
				}
			}
		}
		return reward;
	}
	
	internal bool enoughMoneyToUnlockYear (int credits = -1)
	{
		if (credits < 0) {
			credits = AMCore.Instance.inventoryData.Credits;
		}
		if (credits >= getCurrentObjective ().priceForThisObjective) {
			return true;
		} else {
			return false;
		}
	}
	
	internal void unlockCurrentRewards ()
	{
	
		if (getCurrentObjective ().rewardData != null) {
			RewardManager.Instance.unlockCurrentRewards (getCurrentObjective ().rewardData);
		}
	}
	
	internal void completeAndGotoNext (bool force = false)
	{
		setObjectiveDone ();
		if (getCurrentObjective ().completed) {
			unlockCurrentRewards ();
			checkNextObjective (false);
			getCurrentObjective ().deactivate ();
			
		} else if (force) {
			unlockCurrentRewards ();
			checkNextObjective (true);
			getCurrentObjective ().deactivate ();
		}
	}
#endregion
}
