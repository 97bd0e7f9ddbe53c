/*
 * Defines six serializable range sizes, hotspot through large city, numbered zero to five.
 */
using System;

namespace RALTAVEL.BlueSquare
{
    [Serializable]
    public enum GpsRange
    {
        hotspot = 0,
        building = 1,
        airport = 2,
        citySmall = 3,
        cityMedium = 4,
        cityLarge = 5
    };
}
