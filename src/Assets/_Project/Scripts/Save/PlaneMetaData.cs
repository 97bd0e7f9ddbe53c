/// <summary>
/// Plain data record describing one plane type, its count, seats and classifications.
/// </summary>
public class PlaneMetaData
{
    public string planeKey;
    public int numberOfPlanes;
    public string planeName;
    public int numberOfSeats;
    public DistanceClassification range;
    public SpeedClassification speed;
}
