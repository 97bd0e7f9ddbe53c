using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// using this setup in hot key coding by pressing
/// shift + space key in a hud to trigger a random
/// airport upgrade.
/// </summary>
public class PopulateByTemplateTester : MonoBehaviour {

	private List<AirportWO> doneAirports = new List<AirportWO>();

	void Start () {
	}
	
	void Update () {
		if (
            Input.GetKey(KeyCode.LeftShift) && Input.GetKeyUp(KeyCode.Space)
            && AMCore.Instance.store.library.Templates.Count > 0
            )
		{
			AETemplateItem rndTemplate = AMCore.Instance.store.library.Templates[UnityEngine.Random.Range(0, AMCore.Instance.store.library.Templates.Count)];
			AirportWO todoAirport = AMCore.Instance.worldData.airports.Find((AirportWO item) => !doneAirports.Contains(item) && item.Terminals.Count > 0);

			if(todoAirport != null)
				{
				AMCore.Instance.store.templateHelper.UpgradeAirportByTemplate(rndTemplate, todoAirport, 2f);

				doneAirports.Add(todoAirport);
			}
		}
	}
}
