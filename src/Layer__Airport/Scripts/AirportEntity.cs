using UnityEngine;

/// <summary>
/// The view of one building in the airport layer: the GameObject placed on a slot by Airport.PlaceEntity.
/// airportEntityWO is its data side, entityAsset the visible building model, mySlot the slot it stands on.
/// </summary>
public class AirportEntity : MonoBehaviour {

	public AirportEntityWO airportEntityWO;
	public Transform entityAsset;
	public Transform mySlot;

	[SerializeField] private Color selectedColor = new Color(1f, 1f, 1f, 1f);
	[SerializeField] private Color placementColor = new Color(0.3f, 1f, 0.3f, 1f);
	[SerializeField] private Color deletionColor = new Color(1f, 0.2f, 0.2f, 1f);
	[SerializeField] private Color subDeletionColor = new Color(1f, 0.6f, 0.2f, 1f);

	private AirportEntityMode entityMode = AirportEntityMode.DEFAULT;

	/// <summary>
	/// Shows the building normal, or highlighted in the colour of the mode (selected, placed, marked for deletion).
	/// </summary>
	public void SetEntityMode(AirportEntityMode mode) {
		entityMode = mode;
		Transform target = entityAsset != null ? entityAsset : transform;

		switch (mode) {
			case AirportEntityMode.DEFAULT:
				MaterialManager.EntitySetEffect(target, AirportMaterialEffect.normal);
				break;
			case AirportEntityMode.SELECTED:
				MaterialManager.EntitySetEffect(target, AirportMaterialEffect.highlight);
				MaterialManager.EntitySetColor(target, selectedColor);
				break;
			case AirportEntityMode.BUILD_MODE:
			case AirportEntityMode.GETTING_PLACED:
				MaterialManager.EntitySetEffect(target, AirportMaterialEffect.highlight);
				MaterialManager.EntitySetColor(target, placementColor);
				break;
			case AirportEntityMode.DELETION:
				MaterialManager.EntitySetEffect(target, AirportMaterialEffect.highlight);
				MaterialManager.EntitySetColor(target, deletionColor);
				break;
			case AirportEntityMode.SUB_DELETION:
				MaterialManager.EntitySetEffect(target, AirportMaterialEffect.highlight);
				MaterialManager.EntitySetColor(target, subDeletionColor);
				break;
		}

		if (DebugMaster.LOGS_LEVEL >= 3)
			Debug.Log("AirportEntity " + name + ": mode " + entityMode);
	}
}
