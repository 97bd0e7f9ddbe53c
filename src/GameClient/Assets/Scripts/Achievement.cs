public class Achievement{
    
	private string _id;
	private SubAchievement[] _subAchievements;
	public bool completed;
	private string _actionName;
	
	/// <summary>
	/// An achievement is an object containing a array of SubAchievements
	/// </summary>
	/// <param name="gigyaCallName">The gigyaCall that should be invoked to claim this achievement. Specified in achievements.xml with the attribute 'actionName'</param>
	/// <param name="subAchievements">Array of SubAchievements</param>
	/// <param name="id">The id of this achievement. Specified in achievements.xml with the attribute 'id'</param>
	public Achievement(string gigyaCallName, SubAchievement[] subAchievements, string id)
	{
		_id = id;
		_subAchievements = subAchievements;
		completed = false;
		_actionName = gigyaCallName;
	}

	public string id{
		get{return _id;}
	}
	
	public SubAchievement[] subAchievements{
		get{return _subAchievements;}
	}
	
	public string actionName{
		get{return _actionName;}
	}
}
