/*
 * Shows a hidden world-map image, centered horizontally near the top of the screen, with a dot
 * element placed over one airport's location. On construction the dot marks the airport whose Key
 * is "AUH" if the world data contains it, and ShowAirportLocation can move it to any other
 * airport.
 */
using UnityEngine;

public class StoreWorldMap : Element2D
{
	private Element2D worldMap;

	private Element2D dot;

	public StoreWorldMap()
	{
		this.InitElement2D(Vector2.zero, null);
		this.visible = false;
		Texture2D storeMapOfTheWorld = AMCore.Instance.libraries.airportGUI.Store_storeMapOfTheWorld;
		this.worldMap = new Element2D();
		this.worldMap.InitElement2D(new Vector2((float)(Screen.width / 2 - storeMapOfTheWorld.width / 2), (float)Screen.height / 40f), storeMapOfTheWorld);
		this.addChild(this.worldMap);
		this.dot = new Element2D();
		this.dot.InitElement2D(Vector2.zero, AMCore.Instance.libraries.airportGUI.Store_storeMapOfTheWorldDot);
		this.addChild(this.dot);
		AirportWO airportWO = AMCore.Instance.worldData.airports.Find((AirportWO item) => item.Key == "AUH");
		if (airportWO != null)
		{
			this.ShowAirportLocation(airportWO);
		}
	}

	public override void Update()
	{
		if (!this.visible)
		{
			return;
		}
	}

	public void ShowAirportLocation(AirportWO airport)
	{
		// Longitude and latitude map linearly onto map pixels, with latitude negated so higher
		// values give a smaller y. A coordinate of 0,0 lands at (240, 133) within the map, and the
		// dot is centered by subtracting half its texture size.
		float mapOriginX = 240f;
		float mapOriginY = 133f;
		float dotX = airport.RealLongitude * 1.36388886f + mapOriginX;
		float dotY = airport.RealLatitude * 1.32777772f * -1f + mapOriginY;
		this.dot.x = this.worldMap.x + dotX - (float)(this.dot.texture.width / 2);
		this.dot.y = this.worldMap.y + dotY - (float)(this.dot.texture.height / 2);
	}
}
