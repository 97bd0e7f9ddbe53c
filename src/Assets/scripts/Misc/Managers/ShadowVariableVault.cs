using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Anti-tamper vault: keeps hidden (masked) shadow copies of the inventory's credits and item counts
/// (keys from AEVaultIdentifiers), follows every legal change through the inventory's events,
/// and reports a shadowVar violation when a live value no longer matches its shadow (changed behind the game's back).
/// It watches the inventory from the first time Instance is used.
/// </summary>
public class ShadowVariableVault
{
	private static ShadowVariableVault _instance;

	public static ShadowVariableVault Instance
	{
		get
		{
			if (_instance == null)
				_instance = new ShadowVariableVault();

			_instance.EnsureWatching();
			return _instance;
		}
	}

	private readonly Dictionary<string, int> shadows = new Dictionary<string, int>();
	private readonly int mask;
	private InventoryData watchedInventory;

	private ShadowVariableVault()
	{
		mask = new System.Random().Next(int.MinValue, int.MaxValue);
	}

	/// <summary>
	/// All shadow values next to their live values, and the violations found.
	/// </summary>
	public string GetStatusReport()
	{
		StringBuilder report = new StringBuilder();
		if (watchedInventory == null)
		{
			report.Append("No inventory to watch");
			return report.ToString();
		}

		VaultViolationType violation = VaultViolationType.none;
		StringBuilder values = new StringBuilder();
		foreach (string key in new List<string>(shadows.Keys))
		{
			int shadow = GetShadow(key);
			int live = GetLiveValue(key);
			bool violated = shadow != live;
			if (violated)
				violation |= VaultViolationType.shadowVar;

			values.Append(key).Append(": ").Append(live);
			if (violated)
				values.Append(" (shadow ").Append(shadow).Append(") VIOLATION");
			values.Append('\n');
		}

		report.Append("Violation: ").Append(violation).Append('\n');
		report.Append(values);
		return report.ToString();
	}

	/// <summary>
	/// Takes the current live values as the new shadow values, which clears all violations.
	/// </summary>
	public void Reset()
	{
		shadows.Clear();
		if (watchedInventory == null)
			return;

		SetShadow(AEVaultIdentifiers.credits, watchedInventory.Credits);
		SeedItems(AEVaultIdentifiers.airplanes, watchedInventory.Airplanes);
		SeedItems(AEVaultIdentifiers.buildings, watchedInventory.Buildings);
		SeedItems(AEVaultIdentifiers.miscellaneous, watchedInventory.Miscellaneous);

		if (DebugMaster.LOGS_LEVEL >= 3)
			Debug.Log("ShadowVariableVault: reset, " + shadows.Count + " values");
	}

	private void EnsureWatching()
	{
		InventoryData inventory = AMCore.Instance.inventoryData;
		if (inventory == watchedInventory)
			return;

		if (watchedInventory != null)
		{
			watchedInventory.OnCreditsChanged -= OnCreditsChanged;
			watchedInventory.OnItemAdded -= OnItemAdded;
			watchedInventory.OnItemRemoved -= OnItemRemoved;
		}

		watchedInventory = inventory;
		if (watchedInventory != null)
		{
			watchedInventory.OnCreditsChanged += OnCreditsChanged;
			watchedInventory.OnItemAdded += OnItemAdded;
			watchedInventory.OnItemRemoved += OnItemRemoved;
		}
		Reset();
	}

	private void SeedItems(string prefix, List<string> items)
	{
		if (items == null)
			return;

		foreach (string item in items)
		{
			string key = prefix + item;
			SetShadow(key, GetShadow(key) + 1);
		}
	}

	private void OnCreditsChanged(InventoryData inventory, int amount, ChangeCreditsType type)
	{
		SetShadow(AEVaultIdentifiers.credits, GetShadow(AEVaultIdentifiers.credits) + amount);
	}

	private void OnItemAdded(AEStoreItemType type, string key, int amount)
	{
		string prefix = PrefixOf(type);
		if (prefix != null)
			SetShadow(prefix + key, GetShadow(prefix + key) + amount);
	}

	private void OnItemRemoved(AEStoreItemType type, string key, int amount)
	{
		string prefix = PrefixOf(type);
		if (prefix != null)
			SetShadow(prefix + key, GetShadow(prefix + key) - amount);
	}

	private static string PrefixOf(AEStoreItemType type)
	{
		switch (type)
		{
			case AEStoreItemType.Airplanes:
				return AEVaultIdentifiers.airplanes;
			case AEStoreItemType.Buildings:
				return AEVaultIdentifiers.buildings;
			case AEStoreItemType.Miscellaneous:
				return AEVaultIdentifiers.miscellaneous;
			default:
				return null;
		}
	}

	private int GetLiveValue(string key)
	{
		if (key == AEVaultIdentifiers.credits)
			return watchedInventory.Credits;
		if (key.StartsWith(AEVaultIdentifiers.airplanes))
			return CountItems(watchedInventory.Airplanes, key.Substring(AEVaultIdentifiers.airplanes.Length));
		if (key.StartsWith(AEVaultIdentifiers.buildings))
			return CountItems(watchedInventory.Buildings, key.Substring(AEVaultIdentifiers.buildings.Length));
		if (key.StartsWith(AEVaultIdentifiers.miscellaneous))
			return CountItems(watchedInventory.Miscellaneous, key.Substring(AEVaultIdentifiers.miscellaneous.Length));
		return 0;
	}

	private static int CountItems(List<string> items, string item)
	{
		return items != null ? items.FindAll(i => i == item).Count : 0;
	}

	// shadows are kept masked, so that they can't be found in memory by their value
	private int GetShadow(string key)
	{
		int masked;
		return shadows.TryGetValue(key, out masked) ? masked ^ mask : 0;
	}

	private void SetShadow(string key, int value)
	{
		shadows[key] = value ^ mask;
	}
}
