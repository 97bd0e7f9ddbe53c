/// <summary>
/// The store's item categories, as StorePopup.OpenRandom takes them.
/// </summary>
public enum Category
{
	FLIGHTS = 0,
	AIRPORTS,
	CITY_BUILDINGS
}
