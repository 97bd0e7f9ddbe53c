/*
 * Pairs an airport entity type with a count, plus runtime shared info hidden from the Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class EntityTemplateWrapper
{
	public AirportEntityType type;
	public int amount;

	[HideInInspector]
	public AirportEntitySharedInfo info;
}
