using System;

/// <summary>
/// Static stats shared by all airports (SharedInfoLibrary.AirportSharedInfo).
/// The per-airport values live on the AirportWO itself.
/// </summary>
[Serializable]
public class AirportSharedInfo : WOSharedInfo
{
}
