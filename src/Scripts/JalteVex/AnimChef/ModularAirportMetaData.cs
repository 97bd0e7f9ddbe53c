/*
 * Per-environment material sets that ModularAirportManager applies to renderers here.
 */
using UnityEngine;

public class ModularAirportMetaData : MonoBehaviour
{
	public Material[] grassMaterial;
	public Material[] snowMaterial;
	public Material[] sandMaterial;
	public Material[] tropicalMaterial;
}
