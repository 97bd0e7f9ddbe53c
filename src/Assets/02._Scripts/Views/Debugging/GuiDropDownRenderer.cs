using UnityEngine;

/// <summary>
/// An IMGUI drop down list for the debug views: a button that opens a list of items, of which at most a given
/// number is shown at a time (the arrows page through the rest).
/// </summary>
public class GuiDropDownRenderer
{
	//content of the button that opens the list
	public GUIContent buttonContent = new GUIContent(string.Empty);

	//index of the picked item
	public int listIndex = 0;

	private bool isOpen;
	private int firstVisibleIndex;

	/// <summary>
	/// Draws the button and, when open, the list below it.
	/// </summary>
	/// <returns>True in the frame an item is picked (listIndex then holds it).</returns>
	public bool Draw(Rect rect, string[] items, int maxVisibleItems)
	{
		if (GUI.Button(rect, buttonContent))
		{
			isOpen = !isOpen;
		}

		if (!isOpen || items == null || items.Length == 0)
		{
			return false;
		}

		int visibleItems = Mathf.Clamp(maxVisibleItems, 1, items.Length);
		bool needsPaging = items.Length > visibleItems;
		firstVisibleIndex = Mathf.Clamp(firstVisibleIndex, 0, items.Length - visibleItems);

		int rows = visibleItems + (needsPaging ? 1 : 0);
		Rect listRect = new Rect(rect.x, rect.y + rect.height, rect.width, rect.height * rows);
		GUI.Box(listRect, string.Empty);

		bool picked = false;
		for (int i = 0; i < visibleItems; i++)
		{
			int index = firstVisibleIndex + i;
			Rect itemRect = new Rect(rect.x, listRect.y + rect.height * i, rect.width, rect.height);
			string label = (index == listIndex) ? "> " + items[index] : items[index];

			if (GUI.Button(itemRect, label))
			{
				listIndex = index;
				isOpen = false;
				picked = true;
			}
		}

		if (needsPaging && !picked)
		{
			float pagingY = listRect.y + rect.height * visibleItems;
			if (GUI.Button(new Rect(rect.x, pagingY, rect.width / 2f, rect.height), "<"))
			{
				firstVisibleIndex = Mathf.Max(0, firstVisibleIndex - visibleItems);
			}
			if (GUI.Button(new Rect(rect.x + rect.width / 2f, pagingY, rect.width / 2f, rect.height), ">"))
			{
				firstVisibleIndex = Mathf.Min(items.Length - visibleItems, firstVisibleIndex + visibleItems);
			}
		}

		return picked;
	}
}
