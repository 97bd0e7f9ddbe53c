/*
 * Generic base for MonoBehaviours that handle countermeasures for one world event type. Init
 * caches the transform, subscribes to game layer changes and registers for game time under the
 * worldEventStates priority, which world events pause and resume. OnDestroy undoes both. Activate
 * and Deactivate set and clear the current event together with the isActivated flag.
 */
using UnityEngine;

public class BaseCountermeasureManager<T> : UniqueMonoBehaviour, IGameTimeListener where T : BaseWorldEvent
{
    protected Transform myTransform;
    protected bool isActivated;
    protected T activeWorldEvent;


    public BaseCountermeasureManager(){}

    protected override void Init()
    {
        base.Init();
        this.myTransform = this.transform;

        AMCore.Instance.gameLayerManager.OnChangeLayerStart += this.OnGameLayerChanged;
        GameTime.AddListener(GameTimePriority.worldEventStates, this);
    }

    protected virtual void OnDestroy()
    {
        if (AMCore.Instance.gameLayerManager != null)
            AMCore.Instance.gameLayerManager.OnChangeLayerStart -= this.OnGameLayerChanged;

        GameTime.RemoveListener(GameTimePriority.worldEventStates, this);
    }

    protected virtual void OnGameLayerChanged(GameLayerType layerType) {}

    public virtual void UpdateGameTime(float globalGameTime, float deltaGameTime)
    {
        if (AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world)
            return;
    }

    /// <summary>
    /// Replaces any earlier event without deactivating it first.
    /// </summary>
    public virtual void Activate(T activeWorldEvent)
    {
        this.activeWorldEvent = activeWorldEvent;
        this.isActivated = true;
    }

    public virtual void Deactivate()
    {
        this.activeWorldEvent = null;
        this.isActivated = false;
    }

   
}
