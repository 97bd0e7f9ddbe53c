using UnityEngine;
using JalteVex.Garvavik;

// REMARK: you should not touch this file if you don't really have to change or add anything to construct a level or for setting up your scene.

public class FXLibrary : MonoBehaviour {

    public GameObject SmokePuffParticles;
    public GameObject Airplane_RemoveParticles;
    public GameObject CoinsEmitter;
    public GameObject AirplaneEngine_SmokeParticles;
    public GameObject AirplaneEngine_IceParticles;
    public GameObject PassengerBooster_NotificationParticles;
    public GameObject FxBeam;
    public Material AirplaneDissolveMaterial;
    public Material AirplaneIceMaterial;

    public GameObject[] WorldAirportCities;
    public GameObject WorldAirportPin;
    public GameObject fireworks;
    public GameObject fireworksShop;
}
