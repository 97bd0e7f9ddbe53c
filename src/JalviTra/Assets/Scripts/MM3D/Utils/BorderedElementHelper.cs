/*
 * Builds a rectangular panel as a ColoredElement2D tree: an empty container holding one tinted,
 * semi-transparent fill element plus four border lines along its edges. The two shorter overloads
 * pass white for the fill and border colors and forward to the full overload, which creates the
 * fill and then calls addLine once per edge. The line style picks both the texture and the element
 * class. Continuous borders are single stretched elements, while dashed ones repeat their texture
 * along the length.
 */
using UnityEngine;

public class BorderedElementHelper
{
    public static ColoredElement2D BorderedElement(Vector2 position, int windowWidth, int windowHeight, float windowAlpha,BorderElementType type =BorderElementType.dashed)
    {
    return BorderedElement(position,windowWidth,windowHeight, windowAlpha, Color.white, type);
    }

    public static ColoredElement2D BorderedElement(Vector2 position, int windowWidth, int windowHeight, float windowAlpha, Color color, BorderElementType type = BorderElementType.dashed)
    {
    return BorderedElement(position, windowWidth, windowHeight, windowAlpha, color, Color.white, type);
    }

    public static ColoredElement2D BorderedElement(Vector2 position, int windowWidth, int windowHeight, float windowAlpha, Color color, Color colorBorder, BorderElementType type = BorderElementType.dashed)
    {
        if (DebugMaster.LOGS_LEVEL >= 3)
            Debug.Log("Called with position " + position + " width " + windowWidth + " height " + windowHeight + " alpha " +
                      windowAlpha + " color " + color + " border color " + colorBorder);
        

        ColoredElement2D window = new ColoredElement2D();
        window.InitElement2D();

        ColoredElement2D main = new ColoredElement2D();
        main.InitElement2D(position, GRPCore.Instance.textureLoader["rounded_rectangle_mmiddle"]);
        main.width = windowWidth;
        main.height = windowHeight;
        main.color = color;
        main.alpha = windowAlpha;
        window.addChild(main);

        // Any type other than continuos, including the default dashed, uses the dashed-line
        // texture. addLine branches on the same test, so the texture and the element class always
        // match.
        Texture2D borderTexture;
        if (type == BorderElementType.continuos)
            borderTexture = GRPCore.Instance.textureLoader["continuos-line"];
        else
            borderTexture = GRPCore.Instance.textureLoader["dashed-line"];
        addLine(ref window, position, windowWidth, borderTexture, colorBorder, type);
        addLine(ref window, new Vector2(position.x, position.y + windowHeight), windowWidth, borderTexture, colorBorder, type);
        addLine(ref window, position, windowHeight, borderTexture, colorBorder, type, true);
        addLine(ref window, new Vector2(position.x + windowWidth, position.y), windowHeight, borderTexture, colorBorder, type, true);
    
        // Sizes are refreshed only after every child is in place, container first and then the
        // fill.
        window.updateMaxSizes(true);
        main.updateMaxSizes(true);
        return window;
    }
    /// <summary>
    /// Only the width is taken from length; the line's height is not set here.
    /// </summary>
    static void addLine(ref ColoredElement2D window, Vector2 position, float length, Texture2D borderTexture, Color colorBorder, BorderElementType type, bool isVertical = false)
    {
   

        if (type == BorderElementType.continuos)
        {
            ColoredElement2D line = new ColoredElement2D();
            line.InitElement2D(position, borderTexture);

            line.width = length;
            // A white border color leaves the line's color unassigned rather than setting it to
            // white, so the default overloads keep whatever color InitElement2D gave the line.
            if (colorBorder != Color.white)
                line.color = colorBorder;
            if (isVertical)
            {
                line.rotation = 90;
                line.rotationPivot = Vector2.zero;
            }
            window.addChild(line);
        }
        else
        {
            RepeatingElement2D line = new RepeatingElement2D();
            line.InitElement2D(position, borderTexture);

            line.width = length;
            if (colorBorder != Color.white)
                line.color = colorBorder;
            if (isVertical)
            {
                line.rotation = 90;
                line.rotationPivot = Vector2.zero;
            }
            // Called after width is set, so the repeat is computed from the final length.
            line.AutoCalcRepeat();
            window.addChild(line);
        }

    }
}
