/*
 * Holds an objective type and its parameter array, both set once by the constructor and exposed
 * through getter-only properties.
 */
using UnityEngine;

public class SubAchievement {

	private PlayerObjectiveType _type;
	private object[] _param;

	public SubAchievement (PlayerObjectiveType type, object[] parameters)
	{
		_type = type;
		_param = parameters;
	}

	public PlayerObjectiveType type
	{
		get{return _type;}
	}
	
	public object[] param
	{
		get{return _param;}	
	}
}
