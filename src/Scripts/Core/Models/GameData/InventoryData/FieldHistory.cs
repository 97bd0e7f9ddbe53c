/*
 * Keeps a rolling list of timestamped integer values and answers sums and averages over all
 * entries, a time window, or the latest N entries. Entries are added through AddValue, which drops
 * the oldest ones once MaxCount is reached. The live list is not saved directly: PreDataGet
 * flattens it into a float list before a save, and PostDataSet rebuilds it from that list after a
 * load. Both save hooks trim to MaxCount, which is capped at AbsoluteHistoryCountCap.
 */
using UnityEngine;
using System.Collections.Generic;
using JalteVex.Garvavik; // For [Savable]

[System.Serializable]
public class FieldHistory : IPersistEncodeNotifyable, IPersistDecodeNotifyable
{
	// CONSTANTS:
	public const int AbsoluteHistoryCountCap = 1500;
	public const int DefaultMaxHistoryCount = 25;
	public const float DefaultOverTimeRange = 180;
	public const int DefaultOverTimeStampsCount = 3;

	/// <summary>
	/// -1 means unset; the first AddValue replaces it with DefaultMaxHistoryCount (25).
	/// </summary>
	[Savable] public int MaxCount = -1;

	/// <summary>
	/// Not saved itself; rebuilt from historySaveData by PostDataSet.
	/// </summary>
	List<FieldTimeStamp> historyData = new List<FieldTimeStamp>();
	/// <summary>
	/// Flat layout is [time0, value0, time1, value1, ...], so each value is stored as a float.
	/// </summary>
	[Savable]
	List<float> historySaveData = new List<float>(); // Hack time, as we cannot save lists of structs, and there's actually no need for classes

	public FieldHistory(int MaxCount = -1)
	{
		this.MaxCount = MaxCount;
	}
	public void PostDataSet()
	{
		historyData = new List<FieldTimeStamp>();

		if (historySaveData == null || historySaveData.Count == 0)
		{
			return;
		}

		// Should always have even number of entries

		int pairs = (historySaveData.Count / 2);

		// With an odd count the last float is ignored, e.g. 7 floats give 3 pairs.
		historyData = new List<FieldTimeStamp>(pairs); // Set capacity so no expansions
		int index = 0;
		for(int i = 0; i < pairs; ++i)
		{
			// Arguments evaluate left to right, so the first index++ reads the time and the second
			// reads the value, which is truncated back to int.
			historyData.Add(new FieldTimeStamp(historySaveData[index++], (int)historySaveData[index++]));
		}

		if(historyData.Count > AbsoluteHistoryCountCap)
		{
			if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("BEFORE: FieldHistory PostDataSet: " + historyData.Count + ", after: " + AbsoluteHistoryCountCap);
		}

		// Caps MaxCount at 1500 before trimming.
		MaxCount = Mathf.Min(MaxCount, AbsoluteHistoryCountCap);
		// Truncate data
		if(historyData.Count >= MaxCount)
		{
			// Remove surplus
			int countToRemove = Mathf.Min(historyData.Count, historyData.Count - MaxCount);
			// Removes the oldest Count - MaxCount entries from the front, e.g. 30 entries with
			// MaxCount 25 drop indices 0 to 4.
			historyData.RemoveRange(0, countToRemove);
		}

		// The float list is only a transport buffer; once the entries are rebuilt it is emptied.
		historySaveData.Clear();
	}

	/// <summary>
	/// Runs before a save; an empty history returns before historySaveData is touched.
	/// </summary>
	public void PreDataGet()
	{
		if(historyData == null || historyData.Count == 0)
		{
			return;
		}

		if(historyData.Count > AbsoluteHistoryCountCap)
		{
			if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("BEFORE: FieldHistory PreDataGet: " + historyData.Count + ", after: " + AbsoluteHistoryCountCap);
		}

		MaxCount = Mathf.Min(MaxCount, AbsoluteHistoryCountCap);
		// Truncate data
		if(historyData.Count >= MaxCount)
		{
			// Remove surplus
			int countToRemove = Mathf.Min(historyData.Count, historyData.Count - MaxCount);
			historyData.RemoveRange(0, countToRemove);
		}

		// Flatten history data for savemodel
		historySaveData = new List<float>(historyData.Count * 2);
		foreach (FieldTimeStamp d in historyData)
		{
			historySaveData.Add(d.gameTime);
			historySaveData.Add(d.value);
		}

	}

	public void PreDataSet()
	{
	}
	public void PostDataGet()
	{
	}

	/// <summary>
	/// A customTimeStamp of -1 is the sentinel for the current GlobalGameTime.
	/// </summary>
	public void AddValue(int value, float customTimeStamp = -1)
	{
		if(historyData == null)
		{
			historyData = new List<FieldTimeStamp>();
		}
		
		if(MaxCount == -1)
		{
			MaxCount = DefaultMaxHistoryCount;
		}

		// Remove surplus
		if(historyData.Count >= MaxCount)
		{
			// Count - MaxCount is 0 when the count equals MaxCount, so the list settles at
			// MaxCount + 1: with MaxCount 25 and 26 stored, one is dropped and the new entry makes
			// 26 again.
			int countToRemove = Mathf.Min(historyData.Count, historyData.Count - MaxCount);
			historyData.RemoveRange(0, countToRemove);
		}

		if(customTimeStamp == -1)
		{
			customTimeStamp = GameTime.GlobalGameTime;
		}

		historyData.Add(new FieldTimeStamp(customTimeStamp, value));

	}

	public void Clear()
	{
		historyData.Clear();
	}

	/// <summary>
	/// Number of values in history
	/// </summary>
	/// <value>The number of values.</value>
	public int Count
	{
		get
		{
			return historyData.Count;
		}
	}

	public FieldTimeStamp this[int idx]
	{
		// Indices past either end are clamped to the first or last entry.
		get{ return historyData[Mathf.Clamp(idx, 0, historyData.Count - 1)]; }
	}

	/// <summary>
	/// Returns the sum of all value entries
	/// </summary>
	/// <returns>The total value.</returns>
	public int GetTotalValue()
	{ 
		int ret = 0;

		int i = historyData.Count;
		while(--i > -1)
		{
			ret += historyData[i].value;
		}
		
		return ret;
	}

	public int GetTotalValue(float fromTimeStamp)
	{ 
		int ret = 0;

		int i = historyData.Count;
		while(--i > -1)
		{
			FieldTimeStamp stamp = historyData[i];
			// Strictly after fromTimeStamp; an entry exactly at that time is not counted.
			if(stamp.gameTime > fromTimeStamp)
			{
				ret += stamp.value;
			}
		}
		
		return ret;
	}

	/// <summary>
	/// Returns the sum of all value entries
	/// </summary>
	/// <returns>The total value.</returns>
	public int GetAboluteValueOverTime(float timeRange = -1)
	{
		if(timeRange == -1)
		{
			timeRange = FieldHistory.DefaultOverTimeRange;
		}

		// Window start; entries at or after now - timeRange count, e.g. now 500 and the default
		// range 180 include times from 320.
		float stamp = GameTime.GlobalGameTime - timeRange;

		int retVal = 0;

		foreach (FieldTimeStamp fts in historyData)
		{
			if(fts.gameTime < stamp)
			{
				continue;
			}

			// Hit
			retVal += fts.value;
		}
		
		return retVal;
	}

	/// <summary>
	/// Returns the avarage between all timestamps in the given timerange
	/// </summary>
	/// <returns>The total value.</returns>
	public int GetAvarageValueOverTime(float timeRange = -1)
	{
		if(timeRange == -1)
		{
			timeRange = FieldHistory.DefaultOverTimeRange;
		}
		
		float stamp = GameTime.GlobalGameTime - timeRange;
		
		int retVal = 0;
		int hits = 0;

		foreach (FieldTimeStamp fts in historyData)
		{
			if(fts.gameTime < stamp)
			{
				continue;
			}
			
			// Hit
			retVal += fts.value;
			++hits;
		}

		if(hits == 0)
		{
			hits = 1; // Rather 0
		}
		
		// Integer division truncates, e.g. 5 and 6 give 5; with no hits the result is 0.
		return (retVal / hits);
	}

	/// <summary>
	/// Returns the average over the specified number of latest timestamps
	/// </summary>
	/// <returns>The avarage value over time.</returns>
	/// <param name="timeStampsCount">Time stamps count.</param>
	public int GetAvarageValueOverTime(int timeStampsCount = -1)
	{
		if(timeStampsCount == -1)
		{
			timeStampsCount = DefaultOverTimeStampsCount;
		}

		int holeHistoryCount = historyData.Count;
		// Start index of the tail, e.g. 10 entries and 3 stamps give 7, summing indices 7 to 9 and
		// dividing by 3.
		int count = System.Math.Max(0, holeHistoryCount - timeStampsCount);

		if(holeHistoryCount == count)
		{
			// -1 when nothing is averaged: an empty history or a count of 0.
			return -1;
		}
		
		int retVal = 0;

		for(int i = count; i < holeHistoryCount; ++i)
		{
			retVal += historyData[i].value;
		}
		
		return (retVal / (holeHistoryCount - count));
	}

	public FieldTimeStamp GetTimeStamp(int atIndex)
	{

		if(atIndex < 0 || atIndex >= historyData.Count)
		{
			return null;
		}
		
		return historyData[atIndex];
	}

	public FieldTimeStamp GetTimeStamp(float closestToTime)
	{
		// Times before 0 or after the current game time give null.
		if(closestToTime < 0 || closestToTime > GameTime.GlobalGameTime)
		{
			return null;
		}
		
		FieldTimeStamp ret = null;
		float tempTime = float.MaxValue;
		
		foreach(FieldTimeStamp fts in historyData)
		{

			float t = Mathf.Abs(fts.gameTime - closestToTime);
			
			// Strict comparison keeps the earlier entry on a tie in distance.
			if(t < tempTime)
			{
				tempTime = t;
				ret = fts;
			}
		}
		
		return ret;
	}

	public FieldTimeStamp[] GetTimeStamps(float fromTimeStamp)
	{
		if(fromTimeStamp < 0 || fromTimeStamp > GameTime.GlobalGameTime)
		{
			return null;
		}
		
		return historyData.FindAll((item)=>((item.gameTime > fromTimeStamp))).ToArray();
	}

	public void Dispose()
	{
		if(historyData != null)
		{
			// Each stamp is disposed before the lists are cleared and dropped.
			foreach(FieldTimeStamp history in historyData)
			{
				history.Dispose();
			}
			historyData.Clear();
			historyData = null;
		}

		if(historySaveData != null)
		{
			historySaveData.Clear();
			historySaveData = null;
		}
	}
}
