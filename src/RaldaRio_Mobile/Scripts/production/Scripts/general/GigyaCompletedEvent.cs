/// <summary>
/// The answer to a Gigya call, queued until Gigya hands it to its generalResponse listeners.
/// </summary>
public class GigyaCompletedEvent
{
	public GigyaEventTypes _type;

	//Gigya.SUCCES_STATUS or Gigya.FAILED_STATUS
	public string _status;

	//the result, or "errorCode|message" on failure
	public object _data;

	public GigyaCompletedEvent(GigyaEventTypes type, string status, object data)
	{
		_type = type;
		_status = status;
		_data = data;
	}
}
