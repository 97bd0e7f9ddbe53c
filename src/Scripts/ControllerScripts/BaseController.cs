using UnityEngine;

/// <summary>
/// Base of the world object controllers (AirportsController, AirportEntityController, AirplanesController, PassengersController):
/// MonoBehaviours that live in the game scene, create and remove their kind of world objects and attach their components.
/// What they share comes from MonoBehaviour (Instantiate, Destroy, FindObjectsOfType, StartCoroutine, transform);
/// each declares its own Awake/Start.
/// </summary>
public abstract class BaseController : MonoBehaviour
{
}
