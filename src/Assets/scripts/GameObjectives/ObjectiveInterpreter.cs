/*
 * Turns one objective type plus its positional parameter array into a progress value, where 1
 * means the objective is met. Most cases read optional parameters by index, keep requiredCount at
 * 1 when it is absent, and divide a current count from ObjectiveHelper, GameStatsHelper or AMCore
 * data by it. The result is not clamped, so passing the target gives values above 1; yes/no cases
 * yield exactly 0 or 1. Most parameters are unboxed with direct casts, so each must be boxed as
 * the exact type read (int, float, bool, string or AirportEntityType[]), or the cast throws
 * InvalidCastException. A successful hasClickedAdvisor check also resets the advisor click, so
 * evaluating it changes state.
 */
using UnityEngine;
using System;

//-----
// New Objective interpreter
//-----
public static class ObjectiveInterpreter
{
    public static float objectiveAchieved(PlayerObjectiveType obj, object[] objParams)
    {
        float achievedInPercentage = 0;

        int tmpCount = 0;
        // Default target for cases that don't supply one. A supplied 0 makes the float division
        // give Infinity, or NaN when the count is also 0.
        int requiredCount = 1;
        string airplaneKey = string.Empty;

        switch (obj)
        {
            case PlayerObjectiveType.hasAirport:
                // Param 0 is an airport key. The objective is met only when that airport is owned,
                // because GetAirport is called with Owned true.
                if (ObjectiveHelper.GetAirport((string)objParams[0],true) != null)
                {
                    achievedInPercentage = 1;
                }
                else
                {
                    achievedInPercentage = 0;
                }
                break;

            case PlayerObjectiveType.hasAirportByLuxury:
                float luxuryValue = 0;

                // Param 0 is a float luxury threshold for GetCurrent_AirportsByHappinessBuff, and
                // param 1 is the number of such airports required. Both are optional, with
                // defaults of 0 and 1.
                if (objParams.Length > 0)
                {
                    luxuryValue = (float)objParams[0];
                }
                if (objParams.Length > 1)
                {
                    requiredCount = (int)objParams[1];
                }

                tmpCount = GameStatsHelper.GetCurrent_AirportsByHappinessBuff(luxuryValue).Length;
                achievedInPercentage = (float)tmpCount / (float)requiredCount;

                break;

            case PlayerObjectiveType.hasAirportByHappyness:
                HappinessClassification classification = HappinessClassification.happy;
                // The order is the reverse of hasAirportByLuxury. Param 0 is the count and param 1
                // is an int cast to HappinessClassification, defaulting to happy.
                if (objParams.Length > 0)
                {
                    requiredCount = (int)objParams[0];
                }
                if (objParams.Length > 1)
                {
                    classification = (HappinessClassification)(int)objParams[1];
                }

                tmpCount = GameStatsHelper.GetCurrent_AirportByHappiness(classification).Length;
                achievedInPercentage = (float)tmpCount / (float)requiredCount;

                break;
				
			case PlayerObjectiveType.hasAirportTotal:
				if (objParams.Length > 0)
                {
					requiredCount = (int)objParams[0];
                }
				// Owned airports against the target; for example, 3 owned of 4 required gives
				// 0.75.
				achievedInPercentage = (float)ObjectiveHelper.GetAirport(true).Length / (float)requiredCount;
				break;

            case PlayerObjectiveType.hasAirportWith:
                int numEntityOnAirport = 1;
                bool OVERRIDE = false;

                // Param 0 is an AirportEntityType[]. When param 2 is true, param 1 stops being a
                // target airport count and becomes the minimum number of matching buildings each
                // airport needs, and the target becomes the number of owned airports. For example,
                // override true, param 1 of 2 and 4 owned airports, 3 of which hold two or more
                // matches, give 0.75. Without override and without param 1, the target is also the
                // owned-airport count.
                if (objParams.Length > 2)
                {
                    OVERRIDE = (bool)objParams[2];
                }

                if ((objParams.Length > 1) && (OVERRIDE == false))
                {
                    requiredCount = (int)objParams[1];
                }
                else
                {
                    if (OVERRIDE == true)
                    {
                        numEntityOnAirport = (int)objParams[1];
                    }

                    requiredCount = ObjectiveHelper.GetAirport(true).Length;
                }

                AirportWO[] parentAps;

                // Only the out airports feed the result; the returned entity array is discarded.
                ObjectiveHelper.GetBuildings((AirportEntityType[])objParams[0], out parentAps, numEntityOnAirport);

                achievedInPercentage = (float)parentAps.Length / (float)requiredCount;

                break;

            case PlayerObjectiveType.hasBuilding:
                // Param 0 is the type array, param 1 the building count and optional param 2 an
                // airport key. With no key every owned airport is searched; with a key only that
                // airport is searched, owned or not.
                string airprotKey = null;
                if (objParams.Length > 2)
                {
                    airprotKey = (string)objParams[2];
                }
                int tmpCounter = 0;
                if (airprotKey == null)
                {
                    tmpCounter = ObjectiveHelper.GetBuildings((AirportEntityType[])objParams[0]).Length;
                }
                else
                {
                    tmpCounter = ObjectiveHelper.GetBuildings(airprotKey, (AirportEntityType[])objParams[0]).Length;
                }
                if (objParams.Length > 1)
                {
					requiredCount = (int)objParams[1];
				}
                achievedInPercentage = (float)tmpCounter / (float)requiredCount;
                break;

            case PlayerObjectiveType.hasConnection:

                if (objParams.Length > 1)
                {
                    requiredCount = (int)objParams[1];
                }
                // Devide by 2 since it return duplications of both directions
                tmpCount = ObjectiveHelper.GetConnections((ObjectiveConnectionsType)(int)objParams[0]).Length / 2;
                // The integer halving happens before the ratio. For example, 7 listed connections
                // count as 3, which gives 0.75 against a target of 4.
                achievedInPercentage = (float)tmpCount / (float)requiredCount;
                break;

            case PlayerObjectiveType.hasConnectionFrom:
                // Param 0 is the connection type as an int, param 1 an airport key and optional
                // param 2 the target. It counts filtered connections stored on that airport, so an
                // unknown key gives 0.
                if (objParams.Length > 2)
                {
                    requiredCount = (int)objParams[2];
                }
                tmpCount = ObjectiveHelper.GetConnections((ObjectiveConnectionsType)(int)objParams[0], (string)objParams[1]).Length;
                achievedInPercentage = (float)tmpCount / (float)requiredCount;
                break;

            case PlayerObjectiveType.hasConnectionFromTo:
                // Yes/no check that airport param 1 holds a connection of type param 0 leading to
                // airport param 2.
                if (ObjectiveHelper.GetConnections((ObjectiveConnectionsType)(int)objParams[0], (string)objParams[1], (string)objParams[2]) == true)
                {
                    achievedInPercentage = 1;
                }
                else
                {
                    achievedInPercentage = 0;
                }
                break;

            case PlayerObjectiveType.hasClickedAdvisor:
                // Succeeds only while the timeline screen is hidden and no store popup exists. It
                // then resets clickedAdvisor to 0, so one click satisfies only one evaluation.
                if(AdvisorManager.Instance.clickedAdvisor == (int)objParams[0] && AMCore.Instance.hudManager.timelineScreen.visible == false && AMCore.Instance.hudManager.storePopup.isCreated == false)
                {
                    AdvisorManager.Instance.clickedAdvisor = 0;
                    achievedInPercentage = 1;
                }
                else
                {
                    achievedInPercentage = 0;
                }
                break;

            case PlayerObjectiveType.hasPlaneByMoneyMaking:
                MoneyMakingClassification classification2 = MoneyMakingClassification.profitable;
                // Param 0 is the wanted money-making class as an int, defaulting to profitable,
                // and param 1 is the target. Airplanes of every key are included.
                if (objParams.Length > 0)
                {
                    classification2 = (MoneyMakingClassification)(int)objParams[0];
                }

                if (objParams.Length > 1)
                {
                    requiredCount = (int)objParams[1];
                }
                tmpCount = ObjectiveHelper.GetAirplanesByStateAndMoneyMaking(classification2).Length;
                achievedInPercentage = (float)tmpCount / (float)requiredCount;
                break;

            case PlayerObjectiveType.hasPlane:
                // Param 0 is the airplane key ("all" for any), param 1 the target, param 2 the
                // exact-amount flag and param 3 the inAir flag. With inAir false, inventory
                // airplanes also count.
                if (objParams.Length > 0)
                {
                    airplaneKey = (string)objParams[0];
                }

                if (objParams.Length > 1)
                {
                    requiredCount = (int)objParams[1];
                }
                else
                {
                    requiredCount = 1;
                }

                bool exactAmount = false;

                if(objParams.Length > 2)
                {
                    exactAmount = (bool)objParams[2];
                }

                bool inAir = true;

                if(objParams.Length > 3)
                {
                    inAir = (bool) objParams[3];
                }

                // In exact mode, overshooting lowers progress as well. With a target of 4, having
                // 5 planes gives 4/5 = 0.8, having 3 gives 0.75, and only exactly 4 gives 1.
                if (exactAmount)
                {
                    if (ObjectiveHelper.GetAirplanes(airplaneKey, inAir) > requiredCount)
                    {
                        achievedInPercentage = (float)requiredCount / ObjectiveHelper.GetAirplanes(airplaneKey, inAir);
                    }
                    else
                    {
                        if (ObjectiveHelper.GetAirplanes(airplaneKey, inAir) < requiredCount)
                        {
                            achievedInPercentage = (float)ObjectiveHelper.GetAirplanes(airplaneKey, inAir) / (float)requiredCount;
                        }
                        else
                        {
                            achievedInPercentage = 1.0f;
                        }
                    }
                }
                else
                {
                    // Outside exact mode, progress goes past 1 when more planes exist than
                    // required.
                    achievedInPercentage = (float)ObjectiveHelper.GetAirplanes(airplaneKey, inAir) / (float)requiredCount;
                }
                break;

            case PlayerObjectiveType.hasMaximumPlanes:
                if(objParams.Length > 0)
                {
                    airplaneKey = (string)objParams[0];
                }
                if (objParams.Length > 1)
                {
                    requiredCount = (int)objParams[1];
                }
                // Counts world and inventory planes together and returns at once: 1 when the total
                // is at most the limit in param 1, else 0.
                int tmpCounter3 = ObjectiveHelper.GetAirplanes(airplaneKey, false);
                if (tmpCounter3 <= requiredCount)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            case PlayerObjectiveType.hasZoomedIn:
                // With no key param, being on any airport layer meets the objective. With a key in
                // param 0, the airport currently shown must have that key.
                if (objParams == null || objParams.Length == 0 || objParams[0] == null)
                {
                    if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport)
                    {
                        achievedInPercentage = 1;
                    }
                    else
                    {
                        achievedInPercentage = 0;
                    }
                }
                else
                {
                    if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport && AMCore.Instance.gameLayerManager.currentAirportWorldObject.Key == (string)objParams[0])
                    {
                        achievedInPercentage = 1;
                    }
                    else
                    {
                        achievedInPercentage = 0;
                    }
                    return achievedInPercentage;
                }
                break;

            case PlayerObjectiveType.hasZoomedOut:
                // Met while the world layer is the current layer.
                if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
                {
                    achievedInPercentage = 1;
                }
                else
                {
                    achievedInPercentage = 0;
                }
                break;

            case PlayerObjectiveType.hasCredits:
                if (objParams.Length > 0)
                {
                    requiredCount = (int)objParams[0];
                }
                // Compares the current credit balance with the target; for example, 1500 credits
                // of 2000 gives 0.75.
                achievedInPercentage = (float)AMCore.Instance.inventoryData.Credits / (float)requiredCount;
                break;

            case PlayerObjectiveType.hasCreditsEarned:
                if (objParams.Length > 0)
                {
                    requiredCount = (int)objParams[0];
                }
                // Reads creditsEarned from the current objective, not from the inventory balance.
                tmpCount = AMCore.Instance.objectiveManager.getCurrentObjective().creditsEarned;
                achievedInPercentage = (float)tmpCount / (float)requiredCount;
                break;

            case PlayerObjectiveType.hasCreditsSpend:
                if (objParams.Length > 0)
                {
                    requiredCount = (int)objParams[0];
                }
				// Compares the total of the global expense history with the target.
				achievedInPercentage = (float)AMCore.Instance.inventoryData.globalExpenseHistory.GetTotalValue() / (float)requiredCount;
                break;

            case PlayerObjectiveType.hasCreditsIsSmaller:
                if (objParams.Length > 0)
                {
                    // The value goes through Convert.ToInt64, so param 0 may be any convertible
                    // number or numeric string; it is then narrowed to int. The test is strict, so
                    // credits equal to the limit give 0.
                    requiredCount = (int)Convert.ToInt64(objParams[0]);
                }

                if (AMCore.Instance.inventoryData.Credits < requiredCount)
                {
                    achievedInPercentage = 1;
                }
                else
                {
                    achievedInPercentage = 0;
                }
                break;

            case PlayerObjectiveType.hasCreditsIsBigger:
                if (objParams.Length > 0)
                {
                    requiredCount = (int)objParams[0];
                }

                // Strictly greater, so credits equal to param 0 give 0. Unlike
                // hasCreditsIsSmaller, param 0 must be a boxed int here.
                if (AMCore.Instance.inventoryData.Credits > requiredCount)
                {
                    achievedInPercentage = 1;
                }
                else
                {
                    achievedInPercentage = 0;
                }
                break;

            case PlayerObjectiveType.hasSelected:
                // Only "airplane" is understood. Any other value, including a non-string that the
                // as cast turns into null, gives 0.
                if ((objParams[0] as string) == "airplane")
                {
                    if (ObjectiveHelper.GetAirplanesByIsSelected() != null)
                    {
                        achievedInPercentage = 1;
                    }
                    else
                    {
                        achievedInPercentage = 0;
                    }
                }
                else
                {
                    achievedInPercentage = 0;
                }
                break;

            case PlayerObjectiveType.hasMultipleConnectionsFromTo:
                // Params 0 and 1 are airport keys and param 2 is the target. It counts airplanes
                // whose destinations include both keys, in any order.
                if (objParams.Length > 2)
                {
                    requiredCount = (int)objParams[2];
                }
                else
                {
                    requiredCount = 1;
                }
                achievedInPercentage = (float)ObjectiveHelper.GetAirplanesByDestinations((string)objParams[0], (string)objParams[1]).Length / (float)requiredCount;
                break;

            case PlayerObjectiveType.hasConnectionBetween:
     
                // Every param is cast to string and passed as one chain. requiredCount stays 1
                // here, so the value is the number of entries GameStatsHelper returns for that
                // chain.
                string[] chunkOfAirpots = new string[objParams.Length];
                int tmpIndex = 0;
                foreach (object obb in objParams)
                {
                    chunkOfAirpots[tmpIndex] = (string)obb;
                    tmpIndex++;
                }
                achievedInPercentage = (float)GameStatsHelper.GetCurrent_AirplaneDestinationChain(chunkOfAirpots).Length / (float)requiredCount;
                break;

            case PlayerObjectiveType.hasAirplanesTotal:
                if (objParams.Length > 1)
                {
                    requiredCount = (int)objParams[1];
                }
                // Param 0 is a key or "all". TotalAirplanes sums inventory and world airplanes.
                achievedInPercentage = (float)ObjectiveHelper.TotalAirplanes((string)objParams[0]) / (float)requiredCount;
                break;

            case PlayerObjectiveType.hasAirplanesBought:
                if (objParams.Length > 1)
                {
                    requiredCount = (int)objParams[1];
                }
                // Counts entries in the store's bought items, not airplanes currently held.
                achievedInPercentage = (float)ObjectiveHelper.BoughtAirplane((string)objParams[0]) / (float)requiredCount;
                break;

            case PlayerObjectiveType.hasPopularityBetween:
                if (objParams.Length > 2)
                {
                    // Here param 2 is a popularity-point threshold rather than a count, defaulting
                    // to 1. The result is 1 when any connection between airports 0 and 1, in
                    // either direction, reaches it.
                    requiredCount = (int)objParams[2];
                }
                if (ObjectiveHelper.GetConnectionByPopulartityPoints(requiredCount, (string)objParams[0], (string)objParams[1]) == true)
                {
                    achievedInPercentage = 1;
                }
                else
                {
                    achievedInPercentage = 0;
                }
                break;

            case PlayerObjectiveType.achievedYear:
                // Met when the current objective's year is at least param 0.
                if (AMCore.Instance.objectiveManager.getCurrentObjective().year >= (int)objParams[0])
                {
                    achievedInPercentage = 1;
                }
                else
                {
                    achievedInPercentage = 0;
                }
                break;

            case PlayerObjectiveType.hasNumberOfPlanesOnAConnection:

                ConnectionData[] connections = ObjectiveHelper.GetConnections(ObjectiveConnectionsType.all);

                // Met when any connection has at least param 0 airplanes depending on it. The
                // inner break leaves only the foreach, and the case's own break then ends the
                // case.
                foreach (ConnectionData connection in connections)
                {
                    if (GameStatsHelper.GetCurrent_ConnectionAirplaneDependencies(connection).Length >= (int)objParams[0])
                    {
                        achievedInPercentage = 1;
                        break;
                    }
                }
                break;

            case PlayerObjectiveType.playedBetween:
                if (objParams.Length > 1)
                {
                    DateTime now = DateTime.Now;
                    int start = (int)objParams[0];
                    int end = (int)objParams[1];

                    // Hours come from the local clock and both ends are inclusive, so 9 and 17
                    // match from 9:00 through 17:59.
                    if (start <= now.Hour && now.Hour <= end)
                    {
                        achievedInPercentage = 1;
                    }
                }
                break;

            case PlayerObjectiveType.playedOnDate:
                if (objParams.Length > 1)
                {
                    DateTime now = DateTime.Now;
                    int day = (int)objParams[0];
                    int month = (int)objParams[1];

                    // Day and month must both match the local date; the year is ignored.
                    if (now.Day == day && now.Month == month)
                    {
                        achievedInPercentage = 1;
                    }
                }
                break;
            case PlayerObjectiveType.connectionsWithHappyness:
                if (objParams.Length > 1)
                {
                    // Param 0 is a happiness class as an int and param 1 the target. A target of 0
                    // means all connections, so the value becomes the share that qualify. For
                    // example, 10 connections with target 0 and 4 qualifying give 0.4.
                    HappinessClassification testHappiness = (HappinessClassification)(int)objParams[0];
                    requiredCount = (int)objParams[1];
                    ConnectionData[] connectionsAll = ObjectiveHelper.GetConnections(ObjectiveConnectionsType.all);
                    // Returns 0 at once when no connection exists, before the zero-target
                    // substitution could make the divisor 0.
                    if (connectionsAll.Length == 0)
                    {
                        return 0;
                    }
                    if(requiredCount == 0)
                    {
                        requiredCount = connectionsAll.Length;
                    }
                    int goodCount = 0;

                    foreach (ConnectionData conn in connectionsAll)
                    {
                        // A connection qualifies when its gate passengers' average happiness maps
                        // to a class whose int value is strictly greater than param 0. Equal
                        // classes do not count.
                        if ((int)testHappiness < (int)GameStatsHelper.CalcHappinessClassification(conn.Gate.gatePassengers.GetAverageHappiness()))
                        {
                            goodCount++;
                        }
                    }
                    return ((float)goodCount / (float)requiredCount);
                }
                // Fewer than two params give 0.
                return 0;

		}
		// Reached by every case that ends with break. Objective types with no case return the
		// initial 0.
		return achievedInPercentage;
	}
}
