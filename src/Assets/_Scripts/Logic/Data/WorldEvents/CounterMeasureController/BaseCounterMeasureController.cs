/*
 * Stores a parent transform for countermeasure controllers; subclasses must override
 * SetVisibility, which throws here, and may override the empty Update.
 */
using UnityEngine;

public class BaseCounterMeasureController
{
    public Transform parentTransform;


	public BaseCounterMeasureController(Transform parentTransform)
    {
        this.parentTransform = parentTransform;
    }

    public virtual void SetVisibility(bool visible)
    {
        throw new System.NotImplementedException("Please implement!");
    }

    public virtual void Update() {}
}
