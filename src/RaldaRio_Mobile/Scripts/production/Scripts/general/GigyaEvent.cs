/// <summary>
/// A Gigya call that waits for its answer. It times out when no answer came within its wait time.
/// </summary>
public class GigyaEvent
{
	public GigyaEventTypes type;
	public string[] parameters;

	//while this event is pending, the input of the menus is locked
	public bool lockInput;

	private float waitTime;
	private float elapsedTime;

	public GigyaEvent(GigyaEventTypes type, float waitAmountOfSec, bool lockInput, string[] parameters)
	{
		this.type = type;
		this.waitTime = waitAmountOfSec;
		this.lockInput = lockInput;
		this.parameters = parameters != null ? parameters : new string[0];
	}

	public bool exceededWaitTime
	{
		get { return elapsedTime > waitTime; }
	}

	public void updateTime(float deltaTime)
	{
		elapsedTime += deltaTime;
	}
}
