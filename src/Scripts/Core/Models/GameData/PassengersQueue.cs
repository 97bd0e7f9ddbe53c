using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JalteVex.Garvavik; // For [Savable]

/// <summary>
/// The passengers an airport, terminal, gate or airplane holds (see IPassengersQueueWO), in order of arrival.
/// The passenger counterpart of AirplanesQueue. Not thread safe: callers lock the queue object.
/// </summary>
[Serializable]
public class PassengersQueue : IEnumerable
{
	[Savable] List<PassengerWO> passengersList = new List<PassengerWO>();
	
	public PassengersQueue()
	{
		
	}
	
	/// <summary>
	/// Adds the specified passenger at the end of the queue.
	/// </summary>
	/// <returns><c>true</c>, if the passenger is in the queue, <c>false</c> if it can't be held (null, disposed or the queue is disposed).</returns>
	public Boolean Add(PassengerWO passenger)
	{
		if (passengersList == null || passenger == null || passenger.isDisposed)
		{
			return false;
		}
		
		// Not allowing duplicates
		if (!passengersList.Contains(passenger))
		{
			passengersList.Add(passenger);
		}
		
		return true;
	}
	
	/// <summary>
	/// Removes the specified passenger.
	/// </summary>
	/// <returns><c>true</c>, if passenger was removed, <c>false</c> if it wasn't found.</returns>
	public Boolean Remove(PassengerWO passenger)
	{
		if (passengersList == null)
		{
			return false;
		}
		
		return passengersList.Remove(passenger);
	}
	
	/// <summary>
	/// Empties the queue. With disposePassengers the passengers also leave the world (WorldData.passengers) and are disposed.
	/// </summary>
	public void Clear(bool disposePassengers = false)
	{
		if (passengersList == null)
		{
			return;
		}
		
		if (disposePassengers && passengersList.Count > 0)
		{
			PassengerWO[] removedPassengers = passengersList.ToArray();
			passengersList.Clear();
			
			PassengersController passengersController = AMCore.Instance.controllers != null ? AMCore.Instance.controllers.passengers : null;
			WorldData worldData = AMCore.Instance.worldData;
			
			foreach (PassengerWO passenger in removedPassengers)
			{
				if (passenger == null || passenger.isDisposed)
				{
					continue;
				}
				
				if (passengersController != null)
				{
					// already out of this queue, the controller doesn't have to look for it
					passengersController.RemovePassengerWO(passenger, true);
				}
				else
				{
					if (worldData != null && worldData.passengers != null)
					{
						lock (worldData.passengers)
						{
							worldData.passengers.Remove(passenger);
						}
					}
					passenger.Dispose();
				}
			}
			
			if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("PassengersQueue.Clear: removed " + removedPassengers.Length + " passengers from the world");
		}
		else
		{
			passengersList.Clear();
		}
	}
	
	public int Count
	{
		get { return passengersList != null ? passengersList.Count : 0; }
	}
	
	/// <summary>
	/// The sum of the unit sizes of all passengers in the queue.
	/// </summary>
	public int GetPassengerUnits()
	{
		int units = 0;
		if (passengersList == null)
		{
			return units;
		}
		
		for (int i = passengersList.Count; --i > -1;)
		{
			PassengerWO passenger = passengersList[i];
			if (passenger != null && !passenger.isDisposed)
			{
				units += passenger.UnitSize;
			}
		}
		return units;
	}
	
	/// <summary>
	/// Average happiness of all passengers in the queue, -1 if there are none.
	/// </summary>
	/// <param name="weightByUnitSize">If <c>true</c> each passenger counts as many times as its unit size.</param>
	public float GetAverageHappiness(bool weightByUnitSize = false)
	{
		return GetAverageHappiness(0, Count - 1, weightByUnitSize);
	}
	
	/// <summary>
	/// Average happiness of the passengers from startIndex up to and including endIndex (queue order), -1 if there are none.
	/// </summary>
	/// <param name="weightByUnitSize">If <c>true</c> each passenger counts as many times as its unit size.</param>
	public float GetAverageHappiness(int startIndex, int endIndex, bool weightByUnitSize = false)
	{
		if (passengersList == null)
		{
			return -1f;
		}
		
		startIndex = Mathf.Max(0, startIndex);
		endIndex = Mathf.Min(passengersList.Count - 1, endIndex);
		
		float totalHappiness = 0f;
		float totalWeight = 0f;
		for (int i = startIndex; i <= endIndex; i++)
		{
			PassengerWO passenger = passengersList[i];
			if (passenger == null || passenger.isDisposed)
			{
				continue;
			}
			
			float weight = weightByUnitSize ? passenger.UnitSize : 1f;
			totalHappiness += passenger.Happiness * weight;
			totalWeight += weight;
		}
		
		if (totalWeight <= 0f)
		{
			return -1f;
		}
		
		return totalHappiness / totalWeight;
	}
	
	/// <summary>
	/// The list the queue keeps its passengers in (not a copy).
	/// </summary>
	public List<PassengerWO> GetList()
	{
		return passengersList;
	}
	
	public PassengerWO this[int index]
	{
		get { return passengersList[index]; }
	}
	
	public IEnumerator GetEnumerator()
	{
		return passengersList.GetEnumerator();
	}
	
	public void Dispose()
	{
		if (passengersList != null)
		{
			passengersList.Clear();
			passengersList = null;
		}
	}
}
