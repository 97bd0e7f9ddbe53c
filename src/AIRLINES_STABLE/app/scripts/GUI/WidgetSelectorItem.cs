using UnityEngine;

/// <summary>
/// Part of widget selector.
/// Contains widget information item.
/// </summary>
public class WidgetSelectorItem
{
    /// <summary>
    /// Parsed texture for widget icon.
    /// </summary>
    public Texture texure = null;

    /// <summary>
    /// Widget name.
    /// </summary>
    public string name = string.Empty;

    /// <summary>
    /// Widget ID.
    /// </summary>
    public int id = -1;

    /// <summary>
    /// Widget locker.
    /// </summary>
    public bool locked = false;

    /// <summary>
    /// Widget icon texture name.
    /// </summary>
    public string iconTexureName = string.Empty;
}
