/*
 * Exposes tunable penalty multipliers and an activity duration range as public component fields,
 * with no logic of its own.
 */
using UnityEngine;

public class HumanActivitySettings : MonoBehaviour
{
    public float HappynessDecreasePenalty = 2.50f;

    public float SpawnMultiplierPenalty = 0.35f;

    public float AirplaneHealthDecreasePenalty = 2f;

    public float AirplaneStateSpeedMultiplier = 0.25f;

    public float ActivityDurationMin = 20f;
    public float ActivityDurationMax = 300f;
}
