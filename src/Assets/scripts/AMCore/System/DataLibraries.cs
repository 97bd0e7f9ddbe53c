/*
 * Collects the game's prefab pools and shared data libraries behind two objects that are filled in
 * on construction. DataLibraries looks up each library by type through GameObjectHelper and
 * creates a DataPrefabPools. DataPrefabPools instead gathers every PrefabPool and picks four of
 * them out by object name.
 */
using System;

#pragma warning disable CS0618 //Disable warning Obsolete in this file

namespace JalteVex.RALTAVEL.AMCore
{
    /// <summary>
    /// Library is responsible for holding all the prefabs in the game as well as given a quick access to it.
    /// </summary>
    public class DataLibraries
    {
        public DataPrefabPools prefabs;
        public SharedInfoLibrary sharedInfo;
        public FXLibrary fx;
        public AirportGUILibrary airportGUI;
        public StoreLibrary storeLibrary;
        public InterfaceGUILibrary interfaceGUI;

        public DataLibraries()
        {
            prefabs = new DataPrefabPools();
            sharedInfo = GameObjectHelper.FindHiddenObjectOfType<SharedInfoLibrary>();
            fx = GameObjectHelper.FindHiddenObjectOfType<FXLibrary>();
            airportGUI = GameObjectHelper.FindHiddenObjectOfType<AirportGUILibrary>();
            storeLibrary = GameObjectHelper.FindHiddenObjectOfType<StoreLibrary>();
            interfaceGUI = GameObjectHelper.FindHiddenObjectOfType<InterfaceGUILibrary>();
        }
    }


    /// <summary>
    /// Holds all the game prefab pools
    /// </summary>
    public class DataPrefabPools
    {
        public PrefabPool worldAirplanePool;
        public PrefabPool airportAirplanePool;
        public PrefabPool airportVehiclePool;
        public PrefabPool airportEntitiePool;

        public DataPrefabPools()
        {
            // Copying the lookup result into a List gives access to Find, which returns the first
            // pool with an exactly matching, case-sensitive name, or null when none matches.
            var list = new System.Collections.Generic.List<PrefabPool>(GameObjectHelper.FindHiddenObjectsOfType<PrefabPool>());
            // If two pools share this name, the one earlier in the lookup's order wins, and
            // renaming the scene object leaves this field null without any error.
            worldAirplanePool = list.Find((item) => item.name == "WorldAirplanePool");
            airportAirplanePool = list.Find((item) => item.name == "AirportAirplanePool");
            airportVehiclePool = list.Find((item) => item.name == "AirportVehiclePool");
            airportEntitiePool = list.Find((item) => item.name == "AirportEntitiePool");
        }
    }
}
