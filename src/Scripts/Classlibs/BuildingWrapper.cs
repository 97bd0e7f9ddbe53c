/// <summary>
/// Wrapper class of building Data
/// </summary>
public class BuildingWrapper
{
    public AirportEntityType _type;
    private bool _islocked;
    public string reasonWhyLocked;

    /// <summary>
    /// islocked defaults to false, so a wrapper built with only a type starts unlocked; the
    /// constructor writes the backing field directly and so never runs the property setter.
    /// </summary>
    public BuildingWrapper(AirportEntityType type, bool islocked = false)
    {
        _islocked = islocked;
        _type = type;
    }

    public bool islocked
    {
        get { return _islocked; }
        set
        {
            if (_islocked != value)
            {
                _islocked = value;
            }
            else
                callDelegate();
        }
    }
    private void callDelegate()
    {

    }
}
