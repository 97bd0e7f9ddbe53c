/*
 * Declares serializable in-app purchase data: a per-user payload of device and store ids, and each
 * item's per-platform ids.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class UserIapData
{
    public string UnityVersionCode;
    public string DeviceId;
    public List<string> StoreIds;

    public int SaveSystemVersion;

    public string AdditionalParams;
}

[System.Serializable]
public class StoreItem
{
    public string localId;
    public string googleId;
    public string appleId;
}
