/*
 * Store item that lists airport entities and holds two alternative store IDs, with and without
 * landing.
 */
using UnityEngine;

[System.Serializable]
public class AETemplateItem : AEStoreItem
{
	public EntityTemplateWrapper[] AirportEntities;

	public string storeIdWithLanding;
	public string storeIdWithoutLanding;
}
