/*
 * Filters and orders inventory cards for an inventory bar, one category at a time.
 * SortListOnFilter picks a category filter from the bar's content type and a numeric filter
 * option; each filter fills a result list and then sorts it with one of the comparison methods at
 * the bottom. The building era filter shares the static currentEssentialsList with
 * SorBuildingByEssential, so that list must be rebuilt for the current era before that comparer
 * runs. A separate keyword search matches lowercased store ids or name ids against search terms.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class InventoryFilterHelper
{
    #region local fields
    /// <summary>
    /// Rebuilt from one of the era arrays below by SetCurrentEssentialsList and read by
    /// CheckIfEssentialEra and SorBuildingByEssential; it stays null until the first rebuild. The
    /// order of entries in each array is the order in which essential buildings are shown.
    /// </summary>
    static List<AirportEntityType> currentEssentialsList;

    static AirportEntityType[] essentialsPioneers = new AirportEntityType[] {
        AirportEntityType.runwayTarmac,
        AirportEntityType.terminalOld,
        AirportEntityType.terminalGateOld,
        AirportEntityType.hangarOld,
        AirportEntityType.hangarOldRepairStation,
        AirportEntityType.controlTowerOld,
        AirportEntityType.terminalVIPLoungeOld,
        AirportEntityType.hotel
    };

    static AirportEntityType[] essentialsGlobals = new AirportEntityType[] {
        AirportEntityType.runwayReinforced,
        AirportEntityType.terminalOld,
        AirportEntityType.terminalGateOld,
        AirportEntityType.hangarOld,
        AirportEntityType.hangarOldRepairStation,
        AirportEntityType.controlTowerModern,
        AirportEntityType.controlTowerRadarExpansion,
        AirportEntityType.terminalVIPLoungeOld,
        AirportEntityType.theatre
    };

    static AirportEntityType[] essentialsJet = new AirportEntityType[] {
        AirportEntityType.runwayReinforced,
        AirportEntityType.terminalModern,
        AirportEntityType.terminalGateModern,
        AirportEntityType.hangarModern,
        AirportEntityType.hangarModernDeicingStation,
        AirportEntityType.controlTowerModern,
        AirportEntityType.controlTowerRadarExpansion,
        AirportEntityType.controlTowerILS,
        AirportEntityType.terminalVIPLoungeModern,
        AirportEntityType.theatre
    };

    static AirportEntityType[] essentialsModern = new AirportEntityType[] {
        AirportEntityType.runwayReinforcedLong,
        AirportEntityType.terminalModern,
        AirportEntityType.terminalGateModern,
        AirportEntityType.hangarModern,
        AirportEntityType.hangarModernDeicingStation,
        AirportEntityType.controlTowerModern,
        AirportEntityType.controlTowerRadarExpansion,
        AirportEntityType.controlTowerILS,
        AirportEntityType.serviceCenterTaxFree,
        AirportEntityType.researchLab
    };
    #endregion

    #region filters

    /// <summary>
    /// Returns a list filtered and sorted for the given content type; filterOption means something
    /// different for each type. For Gifts the input list itself is returned, not a copy, so changes
    /// to the result also change cards. An unlisted state returns an empty list.
    /// </summary>
    public static List<InventoryBaseCard> SortListOnFilter(int filterOption, global::InventoryBar.InventoryContentType state, List<InventoryBaseCard> cards)
    {
        // Most filters append to this list, but the airport filter passes it by ref and replaces
        // it, so the empty list made here may be dropped.
        List<InventoryBaseCard> sortedList = new List<InventoryBaseCard>();
        switch (state)
        {

            case InventoryBar.InventoryContentType.Airplanes:
                FilterAirplanes(filterOption, cards, ref sortedList);
                break;

            case InventoryBar.InventoryContentType.Buildings:
                FilterBuilding(filterOption, cards, ref sortedList);
                break;

            case InventoryBar.InventoryContentType.Airports:
                FilterAirports(filterOption, cards, ref sortedList);
                break;

            case InventoryBar.InventoryContentType.Miscellaneous:
                FilterMisc(filterOption, cards, ref sortedList);
                break;

            case InventoryBar.InventoryContentType.Gifts:
                sortedList = cards;
                break;
        }

        return sortedList;
    }

    /// <summary>
    /// Option 0 keeps the airplanes the player owns at least one of, options 1 to 3 keep short,
    /// medium and long haul types, and any other option keeps nothing. Every card is cast to
    /// InventoryItemCard with AirplaneSharedInfo.
    /// </summary>
    static void FilterAirplanes(int filterOption, List<InventoryBaseCard> cards, ref List<InventoryBaseCard> sortedList)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            InventoryItemCard card = cards[i] as InventoryItemCard;
            AirplaneSharedInfo info = card.dataObject.info as AirplaneSharedInfo;

            if (filterOption == 0) // if all is selected, then filter by amount in possession
            {
                if (AMCore.Instance.inventoryData.GetAmountForKey(card.dataObject.Storeid, AEStoreItemType.Airplanes) > 0)
                {
                    sortedList.Add(card);
                }
            }
            else if (filterOption == 1 && info.RangeClass == DistanceClassification.shortHaul)
            {
                sortedList.Add(card);
            }
            else if (filterOption == 2 && info.RangeClass == DistanceClassification.mediumHaul)
            {
                sortedList.Add(card);
            }
            else if (filterOption == 3 && info.RangeClass == DistanceClassification.longHaul)
            {
                sortedList.Add(card);
            }

            // The sort runs after each card is added, so the list is ordered by unlock year once
            // the loop ends; cards with equal years may come out in any order, since List.Sort is
            // not stable.
            sortedList.Sort(SortByYearUnlocked);
        }
    }

    /// <summary>
    /// Option 1 hands off to the era-based listing; option 0 keeps owned buildings; 2 and 3 split
    /// main from non-main buildings; 4 to 7 keep buildings that change popularity slots,
    /// maintenance, landing slots or happiness by a non-zero amount.
    /// </summary>
    static void FilterBuilding(int filterOption, List<InventoryBaseCard> cards, ref List<InventoryBaseCard> sortedList)
    {
        if (filterOption == 1)
        {
            FilterAndSortBuildingsByEra(cards, sortedList, false, false);
        }
        else
        {
            for (int i = 0; i < cards.Count; i++)
            {
                InventoryItemCard card = cards[i] as InventoryItemCard;
                AirportEntitySharedInfo info = card.dataObject.info as AirportEntitySharedInfo;

                if (filterOption == 0) // if all is selected, then filter by amount in possession
                {
                    if (AMCore.Instance.inventoryData.GetAmountForKey(card.dataObject.Storeid, AEStoreItemType.Buildings) > 0)
                    {
                        sortedList.Add(card);
                    }
                }
                else if (filterOption == 2 && info.isMainBuilding)
                {
                    sortedList.Add(card);
                }
                else if (filterOption == 3 && !info.isMainBuilding)
                {
                    sortedList.Add(card);
                }
                else if (filterOption == 4 && info.PopularitySlotsInc != 0)
                {
                    sortedList.Add(card);
                }
                else if (filterOption == 5 && info.MaintenancePercentageInc != 0)
                {
                    sortedList.Add(card);
                }
                else if (filterOption == 6 && info.LandingSlotsInc != 0)
                {
                    sortedList.Add(card);
                }
                else if (filterOption == 7 && info.HappinessPercentageInc != 0)
                {
                    sortedList.Add(card);
                }
            }

            // Options 4 to 7 order first by unlock year and then by the matching increase, through
            // the capacity comparers below; options 2 and 3 order by year and title. Option 0 and
            // any unknown value keep the order of the input.
            switch (filterOption)
            {
                case 2:
                    sortedList.Sort(SortByTitleAndYear);
                    break;

                case 3:
                    sortedList.Sort(SortByTitleAndYear);
                    break;

                case 4:
                    sortedList.Sort(SortBuildingByPopularityCapacity);
                    break;

                case 5:
                    sortedList.Sort(SortBuildingByMaintenaceCapacity);
                    break;

                case 6:
                    sortedList.Sort(SortBuildingByLandingCapacity);
                    break;

                case 7:
                    sortedList.Sort(SortBuildingByHappinessCapacity);
					break;

                default:
                    if (DebugMaster.LOGS_LEVEL >= 3)
                    {
                        Debug.Log("Default sorting option chosen.");
                    }
					break;
            }
        }
    }

    /// <summary>
    /// Appends two groups to sortedList: first the current era's essential buildings, ordered by
    /// their place in the era array, then every other building ordered by year and title. With
    /// addLockedItems false, buildings whose EraClass is above the current era are left out; with
    /// addDoubleEntityFunction false, a building is left out when an essential already has the same
    /// EntityFunction.
    /// </summary>
    public static void FilterAndSortBuildingsByEra(List<InventoryBaseCard> cards, List<InventoryBaseCard> sortedList, bool addLockedItems, bool addDoubleEntityFunction)
    {
        // Stays 0 when there is no game layer manager, so only buildings with EraClass 0 pass the
        // locked check then.
        int currentEra = 0;

        if (AMCore.Instance.gameLayerManager != null)
        {
            currentEra = (int)AMCore.Instance.gameLayerManager.currentEra;
        }

        // Must run before CheckIfEssentialEra below and before the SorBuildingByEssential sort at
        // the end, because both read currentEssentialsList.
        SetCurrentEssentialsList();

        // Each element is cast to InventoryItemCard by the foreach, so every card in the list is
        // expected to be an item card.
        foreach (InventoryItemCard card in cards)
        {
            AirportEntitySharedInfo info = card.dataObject.info as AirportEntitySharedInfo;

            if (CheckIfEssentialEra(info))
            {
                sortedList.Add(card);
            }
        }

        List<InventoryBaseCard> tempSortedList = new List<InventoryBaseCard>();

        foreach (InventoryItemCard card in cards)
        {
            AirportEntitySharedInfo info = card.dataObject.info as AirportEntitySharedInfo;

            // Skips the essentials added above and any card the caller already put in sortedList.
            if (sortedList.Contains(card)) continue;

            //Check if we have show buildings of same entity function 
            bool addCard = true;
            // The check looks only at sortedList, not tempSortedList, so two non-essential
            // buildings with the same function can both be added. Cards whose function is none are
            // never held back by this check.
            if (!addDoubleEntityFunction && info.EntityFunction != AirportEntityFunction.none)
            {
                foreach (InventoryItemCard addedCards in sortedList)
                {
                    AirportEntitySharedInfo added = (addedCards.dataObject.info as AirportEntitySharedInfo);
                    if (added.EntityFunction == info.EntityFunction)
                    {
                        addCard = false;
                        break;
                    }
                }
            }

            // The era check compares the building's era as an integer; for example, with
            // currentEra 1 a building of EraClass 2 is dropped unless addLockedItems is true.
            if (!addLockedItems && (int)info.EraClass > currentEra)
            {
                addCard = false;
            }

            if (addCard)
            {
                tempSortedList.Add(card);
            }
        }

        // Cards that were in sortedList before the call and are not essential get index -1 from
        // SorBuildingByEssential, so they sort ahead of the essentials.
        sortedList.Sort(SorBuildingByEssential);
        tempSortedList.Sort(SortByTitleAndYear);

        sortedList.AddRange(tempSortedList);
    }

    /// <summary>
    /// Chooses the essentials array for the current era, falling back to Pioneers when there is no
    /// game layer manager, and copies it into currentEssentialsList.
    /// </summary>
    static void SetCurrentEssentialsList()
    {
        Era currentEra = Era.Pioneers;

        if (AMCore.Instance.gameLayerManager != null)
        {
            currentEra = AMCore.Instance.gameLayerManager.currentEra;
        }

        AirportEntityType[] currentEssentialArray = null;

        switch (currentEra)
        {
            case Era.Pioneers:
                currentEssentialArray = essentialsPioneers;
                break;

            case Era.Global:
                currentEssentialArray = essentialsGlobals;
                break;

            case Era.Jet:
                currentEssentialArray = essentialsJet;
                break;

            case Era.Modern:
                currentEssentialArray = essentialsModern;
                break;
        }

        currentEssentialsList = new List<AirportEntityType>(currentEssentialArray);
    }

    /// <summary>
    /// Returns true only when the building's EntityType appears in the current essentials list; a
    /// list that has not been set yet counts as no match.
    /// </summary>
    static bool CheckIfEssentialEra(AirportEntitySharedInfo info)
    {
        if (currentEssentialsList == null) return false;

        if (currentEssentialsList.IndexOf(info.EntityType) == -1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Option 0 keeps owned airports in input order; options 1 to 4 keep airports whose localized
    /// sorting name starts with a letter in the given range; option 5 lists all airports by price;
    /// any other option lists all airports by sorting name.
    /// </summary>
    static void FilterAirports(int filterOption, List<InventoryBaseCard> cards, ref List<InventoryBaseCard> sortedList)
    {
        // These branches assign a new list to sortedList rather than appending, which is why it is
        // passed by ref.
        if (filterOption == 0) // if all is selected, then filter by amount in possession
        {
            sortedList = cards.FindAll(delegate (InventoryBaseCard item)
            {
                InventoryItemCard card = item as InventoryItemCard;
                return (AMCore.Instance.inventoryData.GetAmountForKey(card.dataObject.Storeid, AEStoreItemType.Airports) > 0);
            });
        }
        else if (filterOption == 1) // sort by name, a-g
        {
            // Names that start with something other than a to z, such as a digit, fall into none
            // of options 1 to 4 and only show in the full lists.
            FilterByNameRange(cards, new List<string>() { "a", "b", "c", "d", "e", "f", "g" }, ref sortedList);
        }
        else if (filterOption == 2) // sort by name, h-m
        {
            FilterByNameRange(cards, new List<string>() { "h", "i", "j", "k", "l", "m" }, ref sortedList);
        }
        else if (filterOption == 3) // sort by name, n-s
        {
            FilterByNameRange(cards, new List<string>() { "n", "o", "p", "q", "r", "s" }, ref sortedList);
        }
        else if (filterOption == 4) // sort by name, t-z
        {
            FilterByNameRange(cards, new List<string>() { "t", "u", "v", "w", "x", "y", "z" }, ref sortedList);
        }
        else if (filterOption == 5) // sort by price
        {
            sortedList = new List<InventoryBaseCard>(cards);
            sortedList.Sort(SortByPrice);
        }
        else // sort by name a-z
        {
            sortedList = new List<InventoryBaseCard>(cards);
            sortedList.Sort(SortByTitle);
        }
    }

    /// <summary>
    /// Reads the first character of the localized name under the key "AirportSortingName_" plus the
    /// store id, lowercases it and keeps the card when that letter is in filterList. SortByTitle
    /// uses the same key, so the kept cards are ordered by the same text they were filtered on.
    /// </summary>
    static void FilterByNameRange(List<InventoryBaseCard> cards, List<string> filterList, ref List<InventoryBaseCard> sortedList)
    {
        sortedList = cards.FindAll(delegate (InventoryBaseCard item) {
            InventoryItemCard card = item as InventoryItemCard;
            return filterList.Contains(DictionaryDeserializer.GetText("AirportSortingName_" + card.dataObject.Storeid, true)[0].ToString().ToLower());
        });

        sortedList.Sort(SortByTitle);
    }


    /// <summary>
    /// Option 0 keeps owned items, 1 keeps building packs and 2 keeps money packs, with no sorting.
    /// The checks are separate ifs, but each needs a different option value, so a card is added at
    /// most once.
    /// </summary>
    static void FilterMisc(int filterOption, List<InventoryBaseCard> cards, ref List<InventoryBaseCard> sortedList)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            InventoryItemCard card = cards[i] as InventoryItemCard;

            // Unlike the other filters, the package type comes from the data object itself, not
            // from its info.
            AEMiscellaneousItem info = card.dataObject as AEMiscellaneousItem;

            if (filterOption == 0) // if all is selected, then filter by amount in possession
            {
                if (AMCore.Instance.inventoryData.GetAmountForKey(card.dataObject.Storeid, AEStoreItemType.Miscellaneous) > 0)
                {
                    sortedList.Add(card);
                }
            }
            if (filterOption == 1 && info.PackageType == PackageType.BuildingPack)
            {
                //StandardItems package item is default value in enumerators, can be used for filter of different things so it does not need changing
                sortedList.Add(card);
            }
            if (filterOption == 2 && info.PackageType == PackageType.MoneyPack)
            {
                sortedList.Add(card);
            }
        }
    }
    #endregion

    #region search

    /// <summary>
    /// Replaces sortedList with the matches from SearchCardByKey, in the order of the search keys.
    /// </summary>
    public static void FilterBySearchKeys(string[] searchKeys, List<InventoryBaseCard> cards, ref List<InventoryBaseCard> sortedList)
    {
        sortedList = new List<InventoryBaseCard>(SearchCardByKey(cards, searchKeys));
    }

    #endregion

    #region sorting
    /// <summary>
    /// Compares buildings by their index in currentEssentialsList, so it depends on
    /// SetCurrentEssentialsList having run. A building that is not in the list gets -1 and sorts
    /// before every essential.
    /// </summary>
    public static int SorBuildingByEssential(InventoryBaseCard a, InventoryBaseCard b)
    {
        var infoa = (a as InventoryItemCard).dataObject.info as AirportEntitySharedInfo;
        var infob = (b as InventoryItemCard).dataObject.info as AirportEntitySharedInfo;

        int indexa = currentEssentialsList.IndexOf(infoa.EntityType);
        int indexb = currentEssentialsList.IndexOf(infob.EntityType);

        return indexa.CompareTo(indexb);
    }

    /// <summary>
    /// Orders by ascending Price of the data object.
    /// </summary>
    public static int SortByPrice(InventoryBaseCard a, InventoryBaseCard b)
    {
        return ((a as InventoryItemCard).dataObject.Price).CompareTo((b as InventoryItemCard).dataObject.Price);
    }

    /// <summary>
    /// Orders by ascending unlock year only; cards with equal years keep no set order.
    /// </summary>
    public static int SortByYearUnlocked (InventoryBaseCard a, InventoryBaseCard b)
    {
        return ((a as InventoryItemCard).dataObject.YearUnlocked).CompareTo((b as InventoryItemCard).dataObject.YearUnlocked);
    }

    /// <summary>
    /// Compares the localized sorting names with string.CompareTo, which uses the current culture's
    /// rules.
    /// </summary>
    public static int SortByTitle(InventoryBaseCard a, InventoryBaseCard b)
    {
        string titleA = DictionaryDeserializer.GetText("AirportSortingName_" + (a as InventoryItemCard).dataObject.Storeid, true);
        string titleB = DictionaryDeserializer.GetText("AirportSortingName_" + (b as InventoryItemCard).dataObject.Storeid, true);

        return (titleA).CompareTo(titleB);
    }

    /// <summary>
    /// Builds one string from year and title and compares it; for example, 1950 and Hangar becomes
    /// "1950Hangar", which sorts before "1960Apron". This gives year then title only while all
    /// years have the same number of digits.
    /// </summary>
    public static int SortByTitleAndYear(InventoryBaseCard a, InventoryBaseCard b)
    {
        string titleA = (a as InventoryItemCard).dataObject.YearUnlocked + (a as InventoryItemCard).dataObject.Title;
        string titleB = (b as InventoryItemCard).dataObject.YearUnlocked + (b as InventoryItemCard).dataObject.Title;

        return (titleA).CompareTo(titleB);
    }

    /// <summary>
    /// Packs year and landing slot increase into one int: year 1950 with 3 slots gives
    /// 1,950,000,003, so the year decides first and the slots break ties. This stays within int
    /// range while YearUnlocked is at most 2147 and the increase is below one million.
    /// </summary>
    public static int SortBuildingByLandingCapacity(InventoryBaseCard a, InventoryBaseCard b)
    {
        AirportEntitySharedInfo infoA = (AirportEntitySharedInfo)(a as InventoryItemCard).dataObject.info;
        AirportEntitySharedInfo infoB = (AirportEntitySharedInfo)(b as InventoryItemCard).dataObject.info;

        int capacityA = (a as InventoryItemCard).dataObject.YearUnlocked * 1000000 + infoA.LandingSlotsInc;
        int capacityB = (b as InventoryItemCard).dataObject.YearUnlocked * 1000000 + infoB.LandingSlotsInc;

        return capacityA.CompareTo(capacityB);
    }
    /// <summary>
    /// Same packing as the landing comparer, with the maintenance increase cast to int, so any
    /// fraction is dropped before comparing; 2.9 and 2.1 compare as equal.
    /// </summary>
    public static int SortBuildingByMaintenaceCapacity(InventoryBaseCard a, InventoryBaseCard b)
    {
        AirportEntitySharedInfo infoA = (AirportEntitySharedInfo)(a as InventoryItemCard).dataObject.info;
        AirportEntitySharedInfo infoB = (AirportEntitySharedInfo)(b as InventoryItemCard).dataObject.info;

        int capacityA = (a as InventoryItemCard).dataObject.YearUnlocked * 1000000 + (int)infoA.MaintenancePercentageInc;
        int capacityB = (b as InventoryItemCard).dataObject.YearUnlocked * 1000000 + (int)infoB.MaintenancePercentageInc;

        return capacityA.CompareTo(capacityB);
    }
    /// <summary>
    /// Same packing as the landing comparer, using the popularity slot increase as the tie breaker
    /// within one unlock year.
    /// </summary>
    public static int SortBuildingByPopularityCapacity(InventoryBaseCard a, InventoryBaseCard b)
    {
        AirportEntitySharedInfo infoA = (AirportEntitySharedInfo)(a as InventoryItemCard).dataObject.info;
        AirportEntitySharedInfo infoB = (AirportEntitySharedInfo)(b as InventoryItemCard).dataObject.info;

        int capacityA = (a as InventoryItemCard).dataObject.YearUnlocked * 1000000 + infoA.PopularitySlotsInc;
        int capacityB = (b as InventoryItemCard).dataObject.YearUnlocked * 1000000 + infoB.PopularitySlotsInc;

        return capacityA.CompareTo(capacityB);
    }
    /// <summary>
    /// Same packing as the landing comparer, using the happiness increase cast to int, so
    /// fractional parts are dropped before comparing.
    /// </summary>
    public static int SortBuildingByHappinessCapacity(InventoryBaseCard a, InventoryBaseCard b)
    {
        AirportEntitySharedInfo infoA = (AirportEntitySharedInfo)(a as InventoryItemCard).dataObject.info;
        AirportEntitySharedInfo infoB = (AirportEntitySharedInfo)(b as InventoryItemCard).dataObject.info;

        int capacityA = (a as InventoryItemCard).dataObject.YearUnlocked * 1000000 + (int)infoA.HappinessPercentageInc;
        int capacityB = (b as InventoryItemCard).dataObject.YearUnlocked * 1000000 + (int)infoB.HappinessPercentageInc;

        return capacityA.CompareTo(capacityB);
    }

    #endregion
    #region Keyword Search
    /// <summary>
    /// Wraps one search term in an array and uses the array overload below.
    /// </summary>
    public static InventoryBaseCard[] SearchCardByKey(List<InventoryBaseCard> cards, string searchKeys)
    {
        return SearchCardByKey(cards, new string[] { searchKeys });
    }
    /// <summary>
    /// Returns at most one card for each non-empty search key, in the order of the keys; a null or
    /// empty key array gives an empty result. The same card can appear twice when two keys both
    /// match it.
    /// </summary>
    public static InventoryBaseCard[] SearchCardByKey(List<InventoryBaseCard> cards, string[] searchKeys)
    {
        List<InventoryBaseCard> matches = new List<InventoryBaseCard>();
        if (searchKeys != null && searchKeys.Length > 0)
        {
            Dictionary<string, InventoryBaseCard> dict = new Dictionary<string, InventoryBaseCard>();
            // Walks the cards from the end, so when two cards share a lowercased key the one later
            // in the list is kept. Item cards are keyed by store id and other cards by nameID;
            // cards with an empty key are left out.
            for (int i = cards.Count - 1; i > -1; i--)
            {
                InventoryBaseCard card = cards[i];
                if (card is InventoryItemCard)
                {
                    string cardKey = (card as InventoryItemCard).dataObject.Storeid;
                    if (!string.IsNullOrEmpty(cardKey) && !dict.ContainsKey(cardKey.ToLower()))
                    {
                        dict.Add(cardKey.ToLower(), card);
                    }
                }
                else if (!string.IsNullOrEmpty(card.nameID) && !dict.ContainsKey(card.nameID.ToLower()))
                {
                    dict.Add(card.nameID.ToLower(), card);
                }
            }

            for (int index = 0; index < searchKeys.Length; index++)
            {
                string searchKey = searchKeys[index];
                if (string.IsNullOrEmpty(searchKey))
                {
                    continue;
                }

                string key = searchKey.ToLower();
                bool exactMatchFound = false;

                // An exact match of the lowercased key wins; only when none exists does the loop
                // below take the first key, in dictionary enumeration order, that contains the
                // search key.
                foreach (KeyValuePair<string, InventoryBaseCard> card in dict)
                {
                    if (card.Key == key)
                    {
                        matches.Add(card.Value);
                        exactMatchFound = true;
                        break;
                    }
                }

                if (!exactMatchFound)
                {
                    // For example, the term "jet" with no card keyed "jet" matches the first
                    // enumerated key containing "jet"; later matches are ignored.
                    foreach (KeyValuePair<string, InventoryBaseCard> card in dict)
                    {
                        if (card.Key.Contains(key))
                        {
                            matches.Add(card.Value);
                            break;
                        }
                    }
                }
            }
        }
        return matches.ToArray();
    }
    #endregion
}
