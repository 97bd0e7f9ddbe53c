/*
 * Picks the textures for GUI cards: a main card graphic, an optional special icon and an ice-level
 * icon. Each method checks the runtime type of its argument in a fixed order and looks the texture
 * up in the airport GUI library or the shared texture loader. When no branch matches, the method
 * returns null.
 */
using UnityEngine;

public class CardIconsHelper : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// Returns null for unrecognised types, and for an AirportEntityWO whose myData is null.
	/// </summary>
	public Texture2D getCardGraphic(object sourceDataObject){
		if(sourceDataObject is AirplaneWO){
			AirplaneWO sourceData = (AirplaneWO)sourceDataObject;
			return AMCore.Instance.libraries.airportGUI.GetAirplaneCardGraphic(sourceData.Key, sourceData.State);

		}else if(sourceDataObject is AirplaneSharedInfo){
			AirplaneSharedInfo sourceData = (AirplaneSharedInfo)sourceDataObject;
			// Shared airplane info is always drawn with the unused state.
			return AMCore.Instance.libraries.airportGUI.GetAirplaneCardGraphic(sourceData.Key, AirplaneState.unused);
			
		}else if(sourceDataObject is AirportWO){
			AirportWO sourceData = (AirportWO)sourceDataObject;
			string environmentTypeCode = sourceData.EnvironmentType.ToString();
			string weatherConditionCode = sourceData.weatherCondition.ToString();
			// The key joins the environment and weather enum names, as "Graphic_DestinationType_"
			// + environment + "_" + weather; if the lookup gives null, the default destination
			// graphic is used.
			Texture2D someCardGraphic = GRPCore.Instance.textureLoader["Graphic_DestinationType_"+environmentTypeCode+"_"+weatherConditionCode];
			if(someCardGraphic==null) someCardGraphic = AMCore.Instance.libraries.airportGUI.cardGraphic_Destinations_default;
			return someCardGraphic;
			
		}else if(sourceDataObject is AirportEntityWO){
			AirportEntityWO sourceData = (AirportEntityWO)sourceDataObject;
			if(sourceData!=null && sourceData.myData!=null)
				return AMCore.Instance.libraries.airportGUI.GetBuildingCardGraphic(sourceData.myData.airportEntityType);

		}else if(sourceDataObject is AirportEntityType){
			AirportEntityType sourceData = (AirportEntityType)sourceDataObject;
			return AMCore.Instance.libraries.airportGUI.GetBuildingCardGraphic(sourceData);
			
		}else if(sourceDataObject is ConnectionData){
			ConnectionData sourceData = (ConnectionData)sourceDataObject;
			if(sourceData!=null){
				return GRPCore.Instance.textureLoader["Graphic_Connection_Empty"];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Only the four terminal and terminal-gate entity types get an icon, the "connection" ability
	/// icon; every other branch returns null.
	/// </summary>
	public Texture2D getCardSpecialIcon(object sourceDataObject){
		if(sourceDataObject is AirplaneWO){
			AirplaneWO sourceData = (AirplaneWO)sourceDataObject;
			if(sourceData!=null){
				return null;
			}
			
		}else if(sourceDataObject is AirportWO){
			AirportWO sourceData = (AirportWO)sourceDataObject;
			if(sourceData!=null){
				return null;
			}
			
		}else if(sourceDataObject is AirportEntityWO){
			AirportEntityWO sourceData = (AirportEntityWO)sourceDataObject;
			if(sourceData!=null){
				return null;
			}
			
		}else if(sourceDataObject is AirportEntityType){
			AirportEntityType sourceData = (AirportEntityType)sourceDataObject;
			if(sourceData==AirportEntityType.terminalModern 
			   || sourceData==AirportEntityType.terminalOld 
			   || sourceData==AirportEntityType.terminalGateModern 
			   || sourceData==AirportEntityType.terminalGateOld){
				return AMCore.Instance.libraries.airportGUI.abilityIcons["connection"];
			}
			
		}else if(sourceDataObject is ConnectionData){
			ConnectionData sourceData = (ConnectionData)sourceDataObject;
			if(sourceData!=null){
				return null;
			}
		}
		return null;
	}
	
	
	
	public Texture2D getIceLevelIcon(float iceLevel){
		// Scales iceLevel onto keys 0..Count-1 and truncates; with 5 icons, 0.6 gives (int)2.4 =
		// 2.
		int key = (int)(iceLevel * (AMCore.Instance.libraries.airportGUI.iceLevelIcons.Count-1));
		if(AMCore.Instance.libraries.airportGUI.iceLevelIcons.ContainsKey(key)){
			return AMCore.Instance.libraries.airportGUI.iceLevelIcons[key];
		}else{
			return AMCore.Instance.libraries.airportGUI.iceLevelIcons[0];
		}
	}
	
}
