/*
 * Plain data holders for passenger doodle sprites: a serializable sprite sheet whose rows are
 * tagged by happiness and activity, plus per-doodle animation state and enter/exit movement state.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class PassengerSpriteSheetData {
    public Texture2D texture;
    public int spriteWidth = 64;
	public int spriteHeight = 64;
    public List<DoodleSpriteRowdata> rows = new List<DoodleSpriteRowdata>();
}

/// <summary>
/// Each row pairs a happiness and activity classification with the texture row that draws it.
/// </summary>
[System.Serializable]
public class DoodleSpriteRowdata {
    public GateHappinessClassification happiness;
    public GateActivityClassification activity;
    public int rowIndex;
    public int defaultFrameIdx = 0;
    public float idleTimeDuration = 4f;
}

/// <summary>
/// Lacks the Serializable attribute, so Unity does not save or show fields of this type in the
/// inspector.
/// </summary>
public class DoodleStateInfo {
    public float updateTimeStamp = 0;
    public float animationIdleTimeStamp = 0;
    public GateHappinessClassification happiness = GateHappinessClassification.normal;
    public int currentFrame = 0;
    public float localAlpha = 0;
    public GateActivityClassification activity = GateActivityClassification.empty;
    public GateWO gate;
    public Vector3 screenPos = Vector3.zero;
    public Vector3 platformPos = Vector3.zero;

    public bool isIdle = false;
}

/// <summary>
/// Same as DoodleStateInfo: not serialized by Unity.
/// </summary>
public class DoodleEnterExitInfo {
    public Vector3 startPos = Vector3.zero;
    public Vector3 endPos = Vector3.zero;
    public Vector3 screenPos = Vector3.zero;
    public float progression = 0;
    public bool isVisible = false;
    public bool isLeaving = false;
    public bool isHappy = true;
    public int parentID = -1;
}
