/// <summary>
/// The choice a ChoiceWindow hands to its ChoiceEvent(int choice) listeners:
/// nothing decided (tapped beside the buttons), the left button or the right button.
/// </summary>
public static class ButtonIndex
{
	public const int UNDECIDED = 0;
	public const int LEFT = 1;
	public const int RIGHT = 2;
}
