/*
 * Pairs a game object and an airport key with a weather condition; the constructor leaves
 * oldWeatherCondition at its default.
 */
using UnityEngine;

public class WeatherConditionItem {

	public WeatherCondition weatherCondition;
	public WeatherCondition oldWeatherCondition;
	public GameObject myGO;
	public string airportKey = string.Empty;

	public WeatherConditionItem(WeatherCondition wc, GameObject go, string aKey) {
		this.weatherCondition = wc;
		this.myGO = go;
		this.airportKey = aKey;
	}
}
