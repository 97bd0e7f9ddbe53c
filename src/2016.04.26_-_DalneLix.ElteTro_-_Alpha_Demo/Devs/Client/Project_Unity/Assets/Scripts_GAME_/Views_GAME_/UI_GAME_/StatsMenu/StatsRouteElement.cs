/*
 * Renders a route's text into a texture and, when there are more than two routes, slides that
 * texture back and forth sideways.
 */
using UnityEngine;

public class StatsRouteElement : Element2D {
    private Element2D moveableContainer;
    private int routeLength;
    private float lerpTime = 0;
    private int routes;
    public int maskwidth = 75;

    public StatsRouteElement(string route, int amountOfRoutes) {
        routes = amountOfRoutes;
        moveableContainer = new Element2D();
        int textHeight;
        moveableContainer.InitElement2D(Vector2.zero, GRPCore.Instance.textureUtility.TextToTexture2D(route, out routeLength, out textHeight, Color.white, LCFontSize._18));
        moveableContainer.x = 0;
        InitElement2D(Vector2.zero, null);
        addChild(moveableContainer);
    }

    public void update() {
        if(routes > 2) {
            lerpTime += Time.deltaTime / routes;
            // The sine keeps the position between x = 10 and -(routeLength - 20 - 37), since
            // maskwidth / 2 is 37 in integer division. With routeLength 200 the far end is -143.
            // Dividing by routes slows the swing, so one full cycle takes 2π × routes seconds.
            moveableContainer.x = Mathf.Lerp(10, 0 - (routeLength - 20 - maskwidth / 2), (Mathf.Sin(lerpTime) + 1) / 2);
        }
    }
}
