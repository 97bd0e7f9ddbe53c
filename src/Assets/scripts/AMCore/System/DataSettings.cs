/*
 * Gathers the six settings components into one object, so scripts read tuning values from a single
 * place. The constructor looks up one instance of each type through GameObjectHelper, and the
 * fields keep those references rather than following later scene changes.
 */
using System;

#pragma warning disable CS0618 //Disable warning Obsolete in this file

namespace JalteVex.RALTAVEL.AMCore
{
    /// <summary>
    /// Put all the settings files in once place so they can be accessed. 
    /// </summary>
    public class DataSettings
    {
        public WaveGeneratorSettings waveGenerator;
        public FinancialSettings financial;
        public PassengerStateSettings passengerState;
        public AirplaneStateSettings airplaneState;
        public HumanActivitySettings humanActivity;
        public GameStatsSettings gameStats;

        public DataSettings()
        {
            waveGenerator = GameObjectHelper.FindHiddenObjectOfType<WaveGeneratorSettings>();
            financial = GameObjectHelper.FindHiddenObjectOfType<FinancialSettings>();
            passengerState = GameObjectHelper.FindHiddenObjectOfType<PassengerStateSettings>();
            airplaneState = GameObjectHelper.FindHiddenObjectOfType<AirplaneStateSettings>();
            humanActivity = GameObjectHelper.FindHiddenObjectOfType<HumanActivitySettings>();
            gameStats = GameObjectHelper.FindHiddenObjectOfType<GameStatsSettings>();
        }
    }
}
