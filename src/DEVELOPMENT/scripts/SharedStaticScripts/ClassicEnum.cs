/// <summary>
/// Named font options and a set of numbered font sizes.
/// </summary>
public enum AMFont
{
    Verdana,
    Noa
}

public enum AMFontSize
{
    _16,
    _18,
    _20,
    _22,
    _24,
    _32,
    _40,
    _48
}
