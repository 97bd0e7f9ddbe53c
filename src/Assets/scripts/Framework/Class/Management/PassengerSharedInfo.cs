using System;

/// <summary>
/// Static stats shared by all passengers (SharedInfoLibrary.PassengerSharedInfo).
/// The per-passenger values live on the PassengerWO itself.
/// </summary>
[Serializable]
public class PassengerSharedInfo : WOSharedInfo
{
}
