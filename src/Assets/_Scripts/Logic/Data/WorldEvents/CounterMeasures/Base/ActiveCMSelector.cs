/*
 * A draggable on-screen marker for placing one countermeasure, built on Element2D.
 * CreateSelectorMarker picks a texture pair by countermeasure type and starts the marker invisible
 * at screen centre in the fadeIn state, showing the drag texture first. SetNormal later swaps to
 * the normal texture once. Dispose drops the linked countermeasure and sets the state to disabled.
 */
using UnityEngine;

public class ActiveCMSelector : Element2D
{
    public enum State
    {
        disabled,
        fadeIn,
        idle,
        fadeOut
    };



    public CounterMeasureType type;
    public ActiveHurricaneCM resultCountermeasure;

    public State state;
    public float stateProgression;
    public Vector2 fingerScreenPos;
    public Vector2 currentScreenPos;

    public Vector3 snapWorldPos;
    public object snapToObject;
    public bool isSnapped;
    public float scaleFactor;
    public bool isFirstTime = true;						// Indicates you are dragging this marker for the first time

    public bool isDrag = true;							// Indicates you are dragging this marker

    public Texture2D textureNormal;
    public Texture2D textureDrag;

    public ActiveCMSelector(CounterMeasureType type)
    {
        this.type = type;
    }

    /// <summary>
    /// Only ConnectionLockdown, AirportLockdown and DiversionAirport have textures; any other type
    /// returns null, so callers must check the result.
    /// </summary>
    public static ActiveCMSelector CreateSelectorMarker(CounterMeasureType type)
    {
        string textureName = null;

        switch (type)
        {
            case CounterMeasureType.ConnectionLockdown:
                textureName = "SelectorMarker_LockdownConnection";
                break;
            case CounterMeasureType.AirportLockdown:
                textureName = "SelectorMarker_LockdownAirport";
                break;
            case CounterMeasureType.DiversionAirport:
                textureName = "SelectorMarker_Diversion";
                break;
        }

        if (string.IsNullOrEmpty(textureName))
        {
            return null;
        }

        // Uses integer division, so a width of 1081 centres at 540.
        Vector2 spawnPosition = new Vector2(Screen.width / 2, Screen.height / 2);

        var marker = new ActiveCMSelector(type);

        marker.textureNormal = GRPCore.Instance.textureLoader[textureName];
        // The drag texture name adds "_Drag" and the suffix from
        // DictionaryDeserializer.GetImageSuffix() to the base name.
        marker.textureDrag = GRPCore.Instance.textureLoader[textureName + "_Drag" + DictionaryDeserializer.GetImageSuffix()];

        marker.currentScreenPos = marker.fingerScreenPos = spawnPosition;
        marker.alpha = 0.0f;
        marker.state = State.fadeIn;

        marker.InitSelector();

        return marker;
    }

    private void InitSelector()
    {
        this.InitElement2D(Vector2.zero, this.textureDrag);
    }

    /// <summary>
    /// Only the first call after creation has an effect, because isDrag starts true and is cleared
    /// here.
    /// </summary>
    public void SetNormal()
    {
        if(!this.isDrag)
            return;

        this.texture = this.textureNormal;
        this.isDrag = false;
    }

    public override void Dispose(bool unloadAllResources=false)
    {
        base.Dispose(unloadAllResources);
        this.resultCountermeasure = null;
        this.state = State.disabled;
    }
}
