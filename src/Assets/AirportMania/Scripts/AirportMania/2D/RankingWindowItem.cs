/*
 * Builds one row of a ranking list from a layout of "text" and "icon" tokens, adding one child
 * element per token and centring each child vertically in a fixed-height row.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingWindowItem: Element2D
{
    public static float totalHeight = 35.720932f;
    /// <summary>
    /// texts and icons are consumed in layout order with separate counters, so each list needs at
    /// least as many entries as its token appears. Other tokens are skipped, and every child stays
    /// at x = 0.
    /// </summary>
    public RankingWindowItem(Vector2 position, List<Texture2D> icons, List<string> texts, List<string> layout, LCFontSize fontSize = LCFontSize._24 )
    {
        InitElement2D(position,null);
        int nr = 0;
        int twr = 0;
        for (int i = 0; i < layout.Count; i++)
        {
            string lbl = layout[i];
            if(lbl == "text")
            {
                int width = 0;
                int height = 0;
                Element2D e = new Element2D();
                Texture2D t = GRPCore.Instance.textureUtility.TextToTexture2D(texts[twr], out width, out height, Color.white, fontSize, LCFont.Noa, -1, true, true);
                // Centres the label in the 35.72-high row: a 25-high text uses 25/2 = 12 by
                // integer division, giving y = 17.86 - 12 = 5.86.
                e.InitElement2D(new Vector2(0, totalHeight / 2 - (height / 2)), t);
                e.nameID = "l";
                addChild(e);
                twr++;
            }
            else if (lbl == "icon")
            {
                 
                Element2D e = new Element2D();
                Texture2D icon = icons[nr];  
                e.InitElement2D(new Vector2(0, totalHeight/2 - (icon.height/2)), icon);
                e.nameID = "i";
                addChild(e);
                nr++;
            }
        }
    }
}
