/*
 * Gathers one instance of each game controller and both camera controllers into public fields, so
 * other scripts can reach them through a single object. The constructor fills every field with one
 * GameObjectHelper lookup per type. The references reflect the scene as it was at construction, so
 * controllers added later are not seen unless a field is reassigned.
 */
using System;

#pragma warning disable CS0618 //Disable warning Obsolete in this file

namespace JalteVex.RALTAVEL.AMCore
{
    /// <summary>
    /// Puts all the controllers of the game in one place so scripts can easily locate them as its needed.
    /// </summary>
    public class DataControllers
    {
        public AirportsController airports;
        public AirportEntityController airportEntities;
        public AirplanesController airplanes;
        public PassengersController passengers;

        public WorldCameraController worldCamera;
        public AirportCameraController airportCamera;

        public DataControllers()
        {
            airports = GameObjectHelper.FindHiddenObjectOfType<AirportsController>();
            airportEntities = GameObjectHelper.FindHiddenObjectOfType<AirportEntityController>();
            airplanes = GameObjectHelper.FindHiddenObjectOfType<AirplanesController>();
            passengers = GameObjectHelper.FindHiddenObjectOfType<PassengersController>();

            worldCamera = GameObjectHelper.FindHiddenObjectOfType<WorldCameraController>();
            airportCamera = GameObjectHelper.FindHiddenObjectOfType<AirportCameraController>();
        }
    }
}
