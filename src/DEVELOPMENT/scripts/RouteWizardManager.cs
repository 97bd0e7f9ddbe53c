/// <summary>
/// States of the route wizard: off, moving in, active, moving out.
/// </summary>
public enum RouteWizardState
{
	disabled,
	transitionIn,
	enabled,
	transitionOut
}
