/*
 * Draws an Element2D texture tinted by its own color and can set one color on every colored
 * element in a tree.
 */
using UnityEngine;


public class ColoredElement2D : Element2D
{
	public Color color = Color.white;

	public ColoredElement2D()
	{
	}

	public override void DrawGUI(float posX, float posY, float alpha)
	{
		// The tint's alpha is scaled by the alpha passed in: color.a 0.5 drawn at alpha 0.4 gives
		// 0.2.
		Color colorAlpha = new Color(color.r, color.g, color.b, color.a * alpha);
		if (texture != null)
		{
			Rect rect = new Rect(posX, posY, width, height);
			if (material != null)
			{
				// On the material path the tint color is not used, and any alpha above 1 is sent
				// to the shader as 1.
				if (alpha < 1f)
				{
					material.SetFloat("_Alpha", alpha);
				}
				else
				{
					material.SetFloat("_Alpha", 1f);
				}
				Graphics.DrawTexture(rect, texture, material);
			}
			else
			{
				// GUI.color is only changed for a non-white tint, and it is reset to white
				// afterwards so later draws are not tinted.
				bool isColorUsed = colorAlpha != Color.white;
				if (isColorUsed)
				{
					GUI.color = colorAlpha;
				}

				GUI.DrawTexture(rect, texture, scaleMode);
				
				if (isColorUsed)
				{
					GUI.color = Color.white;
				}
			}
		}
	}

	public static void SetColorRecursive(Element2D element, Color color)
	{
		// Dispose nulls the children list, so disposed subtrees must be skipped here.
		if (element == null || element.isDisposed)
		{
			return;
		}
		if (element is ColoredElement2D)
		{
			(element as ColoredElement2D).color = color;
		}
		int d = element.children.Count;
		while (--d > -1)
		{
			SetColorRecursive(element.children[d],color);
		}
	}
}
