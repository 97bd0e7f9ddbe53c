/// <summary>
/// Stores one entity type's era and the types it depends on, plus its library shared info looked up
/// by type when constructed, for TechtreeManager's era and dependency checks.
/// </summary>
public class TechtreeRule {

	public AirportEntityType type;
	public AirportEntityType[] _dependency;
	public AirportEntitySharedInfo _buildingInfo;
	public Era _era;
	
    public TechtreeRule (AirportEntityType type, Era era, params AirportEntityType[] dependencys) {
		this.type = type;
		_dependency = dependencys;
		_buildingInfo = AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(delegate(AirportEntitySharedInfo item) {
	        return item.EntityType == type;
	    });
		_era = era;
	}

}
