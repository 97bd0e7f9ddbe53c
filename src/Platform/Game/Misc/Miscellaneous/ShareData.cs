/// <summary>
/// What the SocialSharingManager is about to share on the player's wall: the texts, the picture (online and
/// on this device) and the message the player typed.
/// </summary>
public class ShareData
{
	public string title;
	public string subtitle;
	public string description;
	public string pictureUrl;
	public string userInput;
	public string localPathPicture;

	public ShareData(string title, string subtitle, string description, string pictureUrl, string userInput, string localPathPicture)
	{
		this.title = title;
		this.subtitle = subtitle;
		this.description = description;
		this.pictureUrl = pictureUrl;
		this.userInput = userInput;
		this.localPathPicture = localPathPicture;
	}
}
