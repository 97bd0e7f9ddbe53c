/*
 * Builds a resizable rounded window from nine textured cells in three rows, held in one container.
 * The corners keep a fixed size while the edge and centre cells stretch to fill windowWidth by
 * windowHeight. The two shorter overloads default the fill and border colors to white and forward
 * to the full overload. That overload chooses the corner size, places the nine cells in row-major
 * order and applies alpha, color and name to each. When asked, it hands the cell array to
 * AddBorderLine, which overlays a matching line texture on each outer cell.
 */
using System;
using UnityEngine;

public class NineSliceHelper
{
    public static ColoredElement2D nineSliceWindow(Vector2 position, int windowWidth, int windowHeight, float windowAlpha = 1f, string nameid = "", NineSliceCornerSize cornersize = NineSliceCornerSize.Automatic, bool hasBorderLine = false)
    {
        return nineSliceWindow(position, windowWidth, windowHeight, windowAlpha, Color.white, nameid, cornersize, hasBorderLine);
    }

    public static ColoredElement2D nineSliceWindow(Vector2 position, int windowWidth, int windowHeight, float windowAlpha, Color color, string nameid = "", NineSliceCornerSize cornersize = NineSliceCornerSize.Automatic, bool hasBorderLine = false)
    {
        return nineSliceWindow(position, windowWidth, windowHeight, windowAlpha, color, Color.white, nameid, cornersize, hasBorderLine);
    }

    public static ColoredElement2D nineSliceWindow(Vector2 position, int windowWidth, int windowHeight, float windowAlpha, Color color, Color colorBorder, string nameid = "", NineSliceCornerSize cornersize = NineSliceCornerSize.Automatic, bool hasBorderLine = false)
    {
        ColoredElement2D window = new ColoredElement2D();
        window.InitElement2D(position, null);
        window.color = color;
        // Each threshold is the sum of two corner textures' sizes: if both corners cannot fit
        // across or down, corners are halved. For example, with 16-pixel corner textures a 20 by
        // 100 window is below the 32 threshold, so the corners become 8 by 8 and the top middle is
        // 20 - 16 = 4 wide.
        float needSmallCornersPixels = GRPCore.Instance.textureLoader["rounded_rectangle_tleft"].width + GRPCore.Instance.textureLoader["rounded_rectangle_tlright"].width;
        float needSmallCornersHeight = GRPCore.Instance.textureLoader["rounded_rectangle_tleft"].height + GRPCore.Instance.textureLoader["rounded_rectangle_bleft"].height;
        bool smallCorners = false;
        if (windowWidth < needSmallCornersPixels || windowHeight < needSmallCornersHeight) smallCorners = true;
        // An explicit Big or Small overrides the size check; only Automatic keeps its result.
        if (cornersize == NineSliceCornerSize.Big) smallCorners = false;
        if (cornersize == NineSliceCornerSize.Small) smallCorners = true;

        ColoredElement2D[] colElements = new ColoredElement2D[9];
        colElements[0] = new ColoredElement2D();
        colElements[0].InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["rounded_rectangle_tleft"]);
        // Small corners become square at half the texture width. Every other corner and edge
        // thickness below is copied from colElements[0], so this line sets the corner size for the
        // whole grid.
        if (smallCorners) colElements[0].height = colElements[0].width = colElements[0].width / 2;
		
        colElements[1] = new ColoredElement2D();
        colElements[1].InitElement2D(new Vector2(colElements[0].width, 0f), GRPCore.Instance.textureLoader["rounded_rectangle_tmiddle"]);
        colElements[1].clickableArea.width = colElements[1].width = windowWidth - colElements[0].width*2;
        colElements[1].height = colElements[0].height;
        // When the two corners already fill the width, the middle would be zero or negative, so it
        // is held at 1. colElements[4] and [7] copy this clamped width.
        if (colElements[1].width < 1)
            colElements[1].width = 1;

        colElements[2] = new ColoredElement2D();
        colElements[2].InitElement2D(new Vector2(windowWidth - colElements[0].width, 0f), GRPCore.Instance.textureLoader["rounded_rectangle_tlright"]);
        colElements[2].width = colElements[2].height = colElements[0].width;
		
        colElements[3] = new ColoredElement2D();
        colElements[3].InitElement2D(new Vector2(0f, colElements[0].height), GRPCore.Instance.textureLoader["rounded_rectangle_mleft"]);
        colElements[3].height = windowHeight - colElements[0].height*2;
	    colElements[3].width = colElements[0].width;
        
        colElements[4] = new ColoredElement2D();
        colElements[4].InitElement2D(new Vector2(colElements[3].width, colElements[0].height), GRPCore.Instance.textureLoader["rounded_rectangle_mmiddle"]);
        colElements[4].clickableArea.width = colElements[4].width = colElements[1].width;
        colElements[4].height = colElements[3].height;
		
        colElements[5] = new ColoredElement2D();
        colElements[5].InitElement2D(new Vector2(windowWidth - colElements[2].width, colElements[0].height), GRPCore.Instance.textureLoader["rounded_rectangle_mright"]);
        colElements[5].height = colElements[4].height;
        colElements[5].width = colElements[0].width;
        // The middle row height is windowHeight minus two corner heights. Below 1, all three
        // middle cells are set to 1 together, because [4] and [5] copied the value before this
        // check.
        if (colElements[3].height < 1)
            colElements[3].height = colElements[4].height = colElements[5].height = 1;

		
        colElements[6] = new ColoredElement2D();
        // The bottom row's y comes from the middle row's final position and height, so it follows
        // the clamp above instead of windowHeight.
        colElements[6].InitElement2D(new Vector2(0f, colElements[5].y + colElements[5].height), GRPCore.Instance.textureLoader["rounded_rectangle_bleft"]);
        colElements[6].width = colElements[6].height = colElements[0].width;

        colElements[7] = new ColoredElement2D();
        colElements[7].InitElement2D(new Vector2(colElements[6].width, colElements[6].y), GRPCore.Instance.textureLoader["rounded_rectangle_bmiddle"]);
        colElements[7].clickableArea.width = colElements[7].width = colElements[4].width;
        colElements[7].height = colElements[0].height;

        colElements[8] = new ColoredElement2D();
        colElements[8].InitElement2D(new Vector2(windowWidth - colElements[0].width, colElements[7].y), GRPCore.Instance.textureLoader["rounded_rectangle_bright"]);
        colElements[8].width =colElements[8].height = colElements[0].width;
        
        // The alpha and color set here replace anything set during layout, and every cell gets the
        // same values. nameID is copied to cells only when nameid is non-empty, while the window
        // itself always receives it.
        foreach (var element in colElements)
        {
            window.addChild(element);
            element.alpha = windowAlpha;
            element.color = color;
            if (nameid != String.Empty)
            {
                element.nameID = nameid;
            }
        }
		
        window.nameID = nameid;
        if (hasBorderLine)
        {
            // A non-white colorBorder can reach here only through this overload; the shorter
            // overloads always pass white, which AddBorderLine does not assign.
            AddBorderLine(ref colElements, colorBorder);
        }
        window.updateMaxSizes(true);
        return window;
    }
	
    private static void AddBorderLine(ref ColoredElement2D[] elements, Color color)
    {
        // Entries line up with the cell indices. The centre slot is empty and skipped, so only the
        // eight outer cells get a line.
        string[] lineTextures = { "rounded_line_tleft", "rounded_line_tmiddle", "rounded_line_tlright", "rounded_line_mleft", string.Empty,"rounded_line_mright", "rounded_line_bleft", "rounded_line_bmiddle", "rounded_line_bright" };
        for (int i = 0; i < elements.Length; i++)
        {
            if (lineTextures[i] == string.Empty) continue;
            //set texture from linetextures
            Texture2D tex = GRPCore.Instance.textureLoader[lineTextures[i]];
            ColoredElement2D lineElement = new ColoredElement2D();
            // Each line is created at (0,0), added as a child of its cell, and given that cell's
            // final width and height.
            lineElement.InitElement2D(Vector2.zero, tex);
            lineElement.width=elements[i].width;
            lineElement.height=elements[i].height;
            //Add as children
            elements[i].addChild(lineElement);
            // White counts as no tint: the line's color is assigned only for other colors.
            if (color != Color.white) lineElement.color = color;
        }

    }
}
