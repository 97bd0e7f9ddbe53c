using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lazily created singleton that handles one RewardData at a time; later ones wait in a queue
/// together with their objective IDs.
/// </summary>
public class RewardManager
{
	private static RewardManager _instance;
	public static RewardManager Instance {
		get {
			if (_instance == null) {
				_instance = new RewardManager ();
				_instance.init ();
			}
			return _instance;
		}
	}
	
	public RewardData rewardData;
	
	/// <summary>
	/// -1 means no objective is attached.
	/// </summary>
	private int attachedObjective = -1;
	// Objectives that also need to be triggered after the reward trigger.
	private List<int> attachedObjectiveQueue = new List<int>();
    /// <summary>
    /// Kept index-aligned with attachedObjectiveQueue; both are always added to and removed from
    /// together.
    /// </summary>
    private List<RewardData> rewardQueue = new List<RewardData>();
	
    public bool clickAnywhereToContinue = true;
    
    public bool playerCanRethinkChoice = true;
    
	public string REWARD_BUTTON_NAME = "BtnReward_";

	
	public RewardManager ()
	{
	}

	private void init ()
	{
	}

	// give reward always needs a rewardData param (and indirectly a reward with the proper type)
	//      [givereward can just use the rewardData to define what to do]
	public void giveReward (RewardData rewardData, int attachedObjective = -1)
	{
		// A non-null rewardData means a reward is still open, so new ones are queued.
		if (this.rewardData == null) {
			this.rewardData = rewardData;
			
			this.attachedObjective = attachedObjective;
			
			// this is most likely gonna be the standard case
			// invisible text is automatically invisible
			// give all only gives a single card that is invisible when not all rewards are set to be visible
			if (rewardData.rewards.Length > 1 && !rewardData.isVisible && !rewardData.giveAll) {
				// On this path nothing is unlocked and rewardData stays assigned.
				Utils.LogError("Amount of REWARDS can't be more than 1 when set to INVISIBLE and GIVEALL is FALSE", UtilsLogUser.niels);
			} else if (!rewardData.isVisible) {
				// give it automatically
				unlockCurrentRewards (null);
				// rewardData is null after this call
				OnRewardsClose ("autoClose", -1);
			} else {
			}
		} else {
			Utils.Log("Reward is put in queue: " + attachedObjective, UtilsLogUser.all);

            rewardQueue.Add(rewardData);
			attachedObjectiveQueue.Add(attachedObjective);
		}
	}
	

	
	/// <summary>
	/// Runs of invisible queued rewards recurse through giveReward and back here, one level per
	/// reward.
	/// </summary>
	private void OnRewardsClose (string action, int ID)
	{
		// either way, unload the current rewardData
		rewardData = null;
			
        // check if there is an item in the queue
        if (rewardQueue.Count != 0)
        {
            RewardData reward = rewardQueue[0];
            
            int reward2 = attachedObjectiveQueue[0];

            // finish the objective of the closed reward before the next one replaces it
            if (attachedObjective > -1)
            {
                AMCore.Instance.objectiveManager.getObjectiveByID (attachedObjective).setObjectiveDone ();
            }

            // it is used, so remove it.
            rewardQueue.RemoveAt (0);
            attachedObjectiveQueue.RemoveAt(0);
			
            // recursively call ourselves till the list is empty (not using queue for this atm)
            giveReward (reward, reward2);
        }
		else if (attachedObjective > -1)
		{
            // (just means that there was no more reward, but the objective that was finished in order to get this reward still has some rewards that need to be displayed.
			AMCore.Instance.objectiveManager.getObjectiveByID (attachedObjective).setObjectiveDone ();
		}
	}

	/// <summary>
	/// Like OnRewardsClose but without marking the attached objective done.
	/// </summary>
	private void checkRewardRow ()
	{
        if (rewardQueue.Count != 0)
        {
            RewardData reward = rewardQueue[0];
			
			int reward2 = attachedObjectiveQueue[0];

            // it is used, so remove it.
            rewardQueue.RemoveAt (0);
            attachedObjectiveQueue.RemoveAt(0);
			
            // recursively call ourselves till the list is empty (not using queue for this atm)
            giveReward (reward, reward2);
        } else {
			 rewardData = null;
		}
	}
	
	// call this automatically for rewardData stuff
	public void unlockCurrentRewards (RewardData rd = null)
	{
		// Falls back to the current rewardData; with both null the loop throws. Unlock results are
		// ignored.
		if (rd == null) {
			rd = this.rewardData;
		}
		
			foreach (Reward rew in rd.rewards) {
				rew.unlock ();
			}
	}

}
