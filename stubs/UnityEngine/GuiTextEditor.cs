// Unity engine stand-in: TextEditor (content, selection, Copy to the clipboard kept in GUIUtility.systemCopyBuffer), written from the game's callers.
using System;

namespace UnityEngine
{
	public class TextEditor
	{
		public GUIContent content = new GUIContent();
		public int cursorIndex;
		public int selectIndex;

		public bool hasSelection
		{
			get { return cursorIndex != selectIndex; }
		}

		public string SelectedText
		{
			get
			{
				int length = content.text.Length;
				int from = Math.Max(0, Math.Min(Math.Min(cursorIndex, selectIndex), length));
				int to = Math.Max(0, Math.Min(Math.Max(cursorIndex, selectIndex), length));
				return content.text.Substring(from, to - from);
			}
		}

		public void SelectAll()
		{
			selectIndex = 0;
			cursorIndex = content.text.Length;
		}

		// Puts the selection on the clipboard; nothing is copied when nothing is selected.
		public void Copy()
		{
			if (hasSelection)
			{
				GUIUtility.systemCopyBuffer = SelectedText;
			}
		}
	}
}
