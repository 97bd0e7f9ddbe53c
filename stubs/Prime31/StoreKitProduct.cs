// Stand-in for the Prime31 StoreKit (iOS in-app purchase) plug-in: StoreKitProduct, which the game only holds in a field (MarketItemSettings.storeKitProduct); no store here.
using System;

[Serializable]
public class StoreKitProduct
{
}
