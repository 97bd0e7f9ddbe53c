/*
 * Holds the inspector-editable description of one store item: its model, how it is paid for, what
 * kind of item it is, platform store product data, lock and purchase flags, and display text and
 * cost. [System.Serializable] lets Unity store and edit instances as fields of other components.
 */
using UnityEngine;

[System.Serializable]
public class MarketItemSettings {
    public enum currency{
        credits,
        real,
        free,
        dual
    }
    public enum itemType{
        plane,
        building,
        airport
    }

    public GameObject model;
    public currency payType;
    public Era era;
    public itemType productType;
    public StoreKitProduct storeKitProduct;
    public GoogleSkuInfo googleSkuInfo;
    public bool locked;
    public bool cashUnlocks;
    public AirportEntityType buildingType;
    public AirplaneSharedInfo airplaneInfo;
    public AirportEntitySharedInfo buildingInfo;
    public bool multiUnlock;
    public bool realItem;
    public bool buyOnce;
    public bool boughtOnce;
    public Texture2D customTexture;
    public bool hasRealProduct;
    public int cost = 100;
    public string description = "text";
    public string title = "Title";
    public string productID = "abc";
    public string infoKey = "";
    public string multiUnlocks = "";
}
