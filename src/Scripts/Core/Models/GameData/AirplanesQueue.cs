using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JalteVex.Garvavik; // For [Savable]

[Serializable]
public class AirplanesQueue : IEnumerable, IPersistDecodeNotifyable
{
	[Savable] List<AirplaneWO> airplanesList = new List<AirplaneWO>();
	
	int _landingPoints = 0; // Caching needed, it's used MANY times in AirplaneController Update!
	bool _isDirty = true;
	
	public AirplanesQueue()
	{
		
	}
	
	public void PreDataSet(){}
	
	public void PostDataSet()
	{
		_isDirty = true;
	}
	
	public void Add(AirplaneWO airplane)
	{
		// Not allowing duplicates
		if (airplanesList.Contains(airplane))
		{
			return;
		}
		
		airplanesList.Add(airplane);
		_isDirty = true;
	}
	
	/// <summary>
	/// Removes the specified airplane.
	/// </summary>
	/// <returns><c>true</c>, if airplane was removed, <c>false</c> if it wasn't found.</returns>
	/// <param name="airplane">The airplane to remove.</param>
	public Boolean Remove(AirplaneWO airplane)
	{
		if (!airplanesList.Contains(airplane))
		{
			return false;
		}
		
		airplanesList.Remove(airplane);
		_isDirty = true;
		
		return true;
	}
	
	
	
	public Boolean RemoveAt(int index)
	{
		if (airplanesList.Count <= index)
		{
			return false;
		}
		
		airplanesList.RemoveAt(index);
		_isDirty = true;
		
		return true;
	}
	
	public void Clear()
	{
		airplanesList.Clear();
		_isDirty = true;
	}
	
	public Boolean Contains(AirplaneWO airplane)
	{
		return airplanesList.Contains(airplane);
	}
	
	public int GetTotalLandingPoints()
	{
		if (!_isDirty)
		{
			return _landingPoints;
		}
		
		_landingPoints = 0;
		foreach (AirplaneWO curAirplane in airplanesList)
		{
			_landingPoints += curAirplane.mySharedInfo.LandingPoints;
		}
		_isDirty = false;
		
		return _landingPoints;
	}
	
	public int Count
	{
		get { return airplanesList.Count; }
	}
	
	/// <summary>
	/// Returns a  Dictionary with one List<AirplaneWO> for each AirplaneState
	/// All the airplanes sorted in their correct List.
	/// Can be used by DEngine to add airplanes to the world in the correct order
	/// </summary>
	/// <returns>The sorted list.</returns>
	public Dictionary<AirplaneState, List<AirplaneWO>> GetSortedList()
	{
		Dictionary<AirplaneState, List<AirplaneWO>> retList = new Dictionary<AirplaneState, List<AirplaneWO>>();
		
		// Just creating the Dictionary
		foreach(AirplaneState state in Enum.GetValues(typeof(AirplaneState)))
		{
			retList.Add(state, new List<AirplaneWO>());
		}
		
		foreach(AirplaneWO plane in airplanesList)
		{
			retList[plane.State].Add(plane);
		}
		
		return retList;
	}
	
	public AirplaneWO this[int index]
	{
		get { return airplanesList[index]; }
		set { airplanesList[index] = value; }
	}
	
	public IEnumerator GetEnumerator()
	{
		return airplanesList.GetEnumerator();
	}
	
	public void Dispose()
	{
		if (airplanesList != null)
		{
			airplanesList.Clear();
			airplanesList = null;

		}
	}
}
