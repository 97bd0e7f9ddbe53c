/*
 * Draws one row of the statistics table. Each value string is rendered at its column's x position
 * into a single screen-wide texture, and the last value is coloured by its sign. An optional zoom
 * icon at the left of the row can be tapped only while the world layer is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatsShowerElement : Element2D {
    string[] dataStrings;
    bool isCreated = false;
    bool hasZoom;
    Element2D zoomElement;

    public StatsShowerElement(string[] values, float size, bool hasZoomIcon = false) {
        dataStrings = values;
        hasZoom = hasZoomIcon;
        height = size;
        width = Screen.width;
    }

    /// <summary>
    /// Builds the texture only on the first call. xPositions needs at least one entry per value
    /// string.
    /// </summary>
    public void CreateContent(List<int> xPositions) {
        if(!isCreated) {
            List<FlattenTextureData> textures = new List<FlattenTextureData>();
            for(int i = 0; i < dataStrings.Length; i++) {
                Color fontColor = Color.white;
                // The last value gets one colour when it is above zero. It gets the other colour
                // when it is zero, negative or text that fails to parse.
                if(i == dataStrings.Length - 1) {
                    int value = 0;
                    int.TryParse(dataStrings[i], out value);
                    if(value > 0) {
                        fontColor = ColorHelper.HexToColor("0x24a411");
                    } else {
                        fontColor = ColorHelper.HexToColor("0xd3181f");
                    }
                }
                textures.Add(new FlattenTextureData(xPositions[i], 0, dataStrings[i], fontColor, LCFont.Verdana, LCFontSize._18, TextAnchor.UpperCenter));
            }

            Texture2D t = GRPCore.Instance.textureUtility.FlattenTexture(Screen.width, 30, textures.ToArray(), true, false, true);
            InitElement2D(new Vector2(x, y), t);
            // The hash code gives the row a name. The zoom icon copies that name, so a tap on the
            // icon reports the same nameID as its row.
            nameID = "" + GetHashCode();
            isTappable = false;
            if(hasZoom) {
                zoomElement = new Element2D();
                zoomElement.InitElement2D(new Vector2(20, -5), GRPCore.Instance.textureLoader["stats_search"]);
                zoomElement.width = zoomElement.height = 40;
                zoomElement.nameID = nameID;
                bool stats = AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world;
                zoomElement.alpha = stats ? 1f : 0.2f;
                zoomElement.isTappable = stats;
                zoomElement.EnlargeClickableArea(20, 20);
                addChild(zoomElement);
            }
            isCreated = true;
        }
    }

    public void Cleanup() {
        dataStrings = null;
        Dispose(false);
    }
}
