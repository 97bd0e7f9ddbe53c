/*
 * Store item that also carries a package type, a money amount and a list of building entries.
 */
using UnityEngine;

[System.Serializable]
public class AEMiscellaneousItem : AEStoreItem
{
	public PackageType PackageType;
	public int Money_Amount;
	public EntityTemplateWrapper[] BuildingPack_List;
}

