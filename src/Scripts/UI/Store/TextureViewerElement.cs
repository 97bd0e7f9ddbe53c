using UnityEngine;

/// <summary>
/// An Element2D that shows what the store's RenderToTextureViewer renders (the 3D store item) in its rect,
/// and lets the player turn the item by dragging inside that rect.
/// </summary>
public class TextureViewerElement : Element2D
{
	public override void DrawGUI(float posX, float posY, float alpha)
	{
		RenderToTextureViewer viewer = AMCore.Instance.store.renderToTextureViewer;
		if (viewer == null)
		{
			base.DrawGUI(posX, posY, alpha);
			return;
		}

		Rect rect = new Rect(posX, posY, width, height);
		viewer.SetDragRect(rect);

		RenderTexture result = viewer.GetResult();
		if (result == null)
		{
			base.DrawGUI(posX, posY, alpha);
			return;
		}

		if (alpha != 1f)
		{
			GUI.color = new Color(1, 1, 1, alpha);
		}

		GUI.DrawTexture(rect, result, ScaleMode.ScaleAndCrop);

		if (alpha != 1f)
		{
			GUI.color = Color.white;
		}
	}
}
