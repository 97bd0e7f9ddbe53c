using UnityEngine;

public class RewardData
{
	public Reward[] rewards;
	public string title = DictionaryDeserializer.GetText ("RewardDataTitle", true);
	public string body;
	public string subtitle;
	public bool isVisible;
	public bool isSecret;
	public bool giveAll;

	public RewardData (Reward[] rewards, bool isVisible = false, bool isSecret = false, bool giveAll = false, string title = null, string body = null, string subtitle = null)
	{
		this.rewards = rewards;
		// only set the titles when they are given, else we want to use the defaults
		if (title != null)
			this.title = title;
		if (body != null)
			this.body = body;
		if (subtitle != null)
			this.subtitle = subtitle;
		
		// check if we want to see this
		this.isVisible = isVisible;
		this.isSecret = isSecret;
		this.giveAll = giveAll;
	}
}
