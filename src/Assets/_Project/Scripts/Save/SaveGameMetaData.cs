/*
 * A summary of one save: its time values, credits, year, unlocked airports, airplane counts, and
 * per-type plane rows, which PlanesScreen lists.
 */
using JalteVex.Garvavik;
using System.Collections.Generic;

public class SaveGameMetaData
{
    public double UnixTime;
    public float GlobalGameTime;
    public int Credits;
    public int Year;
    public string[] UnlockedAirports;

    public int AmountOfWorldAirplanes;
    public int AmountOfInventoryAirplanes;
    public List<PlaneMetaData> planeMetaData;
}
