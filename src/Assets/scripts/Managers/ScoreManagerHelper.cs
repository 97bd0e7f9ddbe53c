/*
 * Links a scene object to the ScoreManager singleton. Each frame it copies the manager's save data
 * into scoreSaveData and pushes isSyncing into the manager's busy flag. It raises OnAppQuit when
 * the application quits and sends action names one at a time on a coroutine.
 */
using UnityEngine;
using System.Collections;

public class ScoreManagerHelper : UniqueMonoBehaviour
{
    public ScoreSaveData scoreSaveData;
    public bool isSyncing;
    /// <summary>
    /// sender is ScoreManagerHelper
    /// </summary>
    public GRPEvent OnAppQuit;

    void Update()
    {
        scoreSaveData = ScoreManager.Instance.scoreSaveData;
        ScoreManager.Instance._syncBusy = isSyncing;
    }

    void OnApplicationQuit()
    {
        if (OnAppQuit != null)
        {
            OnAppQuit(this);
        }
    }

    public void SendGigyaActions(string[] actions, GRPEvent callback, float maxTotalTime = 5)
    {
        string info = "";
        foreach (string a in actions)
            info += a + "\n";
        StartCoroutine(SendActionsOverTime(actions, callback, maxTotalTime));
    }

    IEnumerator SendActionsOverTime(string[] actions, GRPEvent callback, float maxTotalTime = 5)
    {
        // Spreads the actions over maxTotalTime, with at least 0.05 s between them. For 10 actions
        // in 5 s that is 0.5 s each. For 200 actions it would be 0.025 s, raised to 0.05 s, so the
        // batch takes 10 s. An empty array sends nothing and calls back at once.
        float interval = Mathf.Max(0.05f, maxTotalTime / actions.Length);
        // The actions go out from the last element to the first.
        for (int i = actions.Length - 1; i > -1; i--)
        {
            GigyaBinding.notifyAction(actions[i]);
            yield return new WaitForSeconds(interval);
        }
        if (callback != null)
            callback(this);
    }
}
