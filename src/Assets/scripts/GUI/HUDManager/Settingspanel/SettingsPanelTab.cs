/*
 * Base class for a settings-panel page: CreateTab adds a 600×400 nine-slice background to the
 * parent, and HandleTab reports by default that nothing was handled.
 */
using UnityEngine;

public class SettingsPanelTab
{
	public string Indetifier;

	public ColoredElement2D background;

	public SettingsPanelTab()
	{
	}

	public virtual void CreateTab(Element2D parent)
	{
		this.background = NineSliceHelper.nineSliceWindow(new Vector2(200f, 100f), 600, 400, 1f, ColorHelper.HexToColor("5eb6e4"), string.Empty, NineSliceCornerSize.Automatic, false);
		parent.addChild(this.background);
	}

	public virtual void DeleteTab()
	{
	}

	public virtual bool HandleTab(string elementName)
	{
		return false;
	}
}
