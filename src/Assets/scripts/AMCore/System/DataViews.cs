/*
 * Gives scripts one place to reach the three debug view components. Each one is looked up once by
 * type through GameObjectHelper when the object is constructed.
 */
using System;

#pragma warning disable CS0618 //Disable warning Obsolete in this file

namespace JalteVex.RALTAVEL.AMCore
{
    /// <summary>
    /// The scripts are responsible for handling the visualization of things.
    /// </summary>
    public class DataViews
    {
        public GameTimeDebugView gameTimeDebugView;
        public AirplanesDebugView airplanesDebugView;
        public PassengersDebugView passengersDebugView;

        public DataViews()
        {
            gameTimeDebugView = GameObjectHelper.FindHiddenObjectOfType<GameTimeDebugView>();
            airplanesDebugView = GameObjectHelper.FindHiddenObjectOfType<AirplanesDebugView>();
            passengersDebugView = GameObjectHelper.FindHiddenObjectOfType<PassengersDebugView>();
        }
    }
}
