using System;
using System.Collections.Generic;

public class AchievementManager
{
    private AchievementContent AC;

    // Initialize achievement manager.
    public AchievementManager()
    {
        AC = new AchievementContent();
        syncAchievementsWithLoadedData(ScoreManager.Instance.getCompletedAchievementsActions());
    }

    // Invoke the autocheck routine, it detects newly met achievements and marks them as completed.
    public void autoCheckInvoke()
    {
        if (GRPCore.Instance.sceneTransitionManager.currentScene != SceneTransitionManager.GameScene.gameScene)
        {
            return;
        }
        if (AMCore.Instance.hudManager.timelineScreen.visible || AMCore.Instance.routeWizard.isEnabled || AMCore.Instance.hudManager.storePopup.isCreated || FlyAirplane.minigameEnabled)
        {
            return;
        }
        for (int i = 0; i < AC.achievements.Count; i++)
        {
            if (AC.achievements[i].completed == false && checkAchievementItem(AC.achievements[i]))
            {
                AC.achievements[i].completed = true;
                ScoreManager.Instance.completedAchievement(AC.achievements[i].actionName);
            }
        }
        checkPlayTime();
    }

    // If the last login lies more than four hours back, unlock "Red Eye".
    private void checkPlayTime()
    {
        DateTime playTime = DateTime.Now.AddHours(-4);
        if (playTime > ScoreManager.Instance.lastLogin)
        {
            ScoreManager.Instance.completedAchievement("redEye");
        }
    }

    // Checks the player objectives of every sub achievement and returns true only
    // if all of them are at least 1 (100% completed).
    private bool checkAchievementItem(Achievement ai)
    {
        foreach (SubAchievement sa in ai.subAchievements)
        {
            if (ObjectiveInterpreter.objectiveAchieved(sa.type, sa.param) < 1)
            {
                return false;
            }
        }
        return true;
    }

    private void checkAchievementsIntegrity()
    {
    }

    // This function syncs with the save file for the players achievements.
    public void syncAchievementsWithLoadedData(List<string> completedAchievementsActions)
    {
        for (int i = 0; i < completedAchievementsActions.Count; i++)
        {
            for (int j = 0; j < AC.achievements.Count; j++)
            {
                if (AC.achievements[j].actionName == completedAchievementsActions[i])
                {
                    AC.achievements[j].completed = true;
                }
            }
        }
    }
}
