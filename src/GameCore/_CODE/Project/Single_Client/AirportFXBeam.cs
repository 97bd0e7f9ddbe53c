/*
 * Animates a beam effect's tint colour and uniform scale toward target values over time.
 * FromObject spawns the beam prefab under a parent and returns its component, and Awake caches the
 * object's materials so SetTintColor can push a colour to each one. SetTargetColor and
 * SetTargetScale restart a lerp from the current value. Update advances that lerp by deltaTime /
 * transitionSpeed and raises OnLerpComplete when it reaches 1. The property setters jump straight
 * to a value without raising the event.
 */
using System;
using UnityEngine;

public class AirportFXBeam : MonoBehaviour
{
	/// <summary>
	/// This is the duration of a full transition in seconds: at 0.65 and 60 fps, each frame adds
	/// about 0.026 to the lerp.
	/// </summary>
	public float transitionSpeed = 0.65f;
	private Color currentColor = Color.black;
	private Color startColor = Color.black;
	private Color targetColor = Color.black;
	private float currentScale = 1;
	private float startScale = 1;
	private float targetScale = 1;

	private GameObject myGameObject;
	private Material[] materials;
	private float colorLerp;
	private float scaleLerp;
	private bool isEnabled = true;

	public EventHandler OnLerpComplete;

	public static AirportFXBeam FromObject(Transform parent)
	{
		GameObject gameObject = (GameObject) Instantiate(AMCore.Instance.libraries.fx.FxBeam, Vector3.zero, Quaternion.identity);

		gameObject.transform.parent = parent;

		// The search covers the instance and its children; a component is added to the root only
		// if none is found.
		AirportFXBeam fxBeam = gameObject.GetComponentInChildren<AirportFXBeam>();
		if (fxBeam == null)
		{
			fxBeam = gameObject.AddComponent<AirportFXBeam>();
		}

		return fxBeam;
	}

	public Color CurrentColor
	{
        get 
        { 
            return currentColor;             
        }
        set
        {
            // All three colours are set to the same value so that Update's inequality check sees
            // no transition to run.
            if (currentColor == value) return;
            currentColor = value;
            startColor = value;
            targetColor = value;
            colorLerp = 1;
            SetTintColor(currentColor);
        }
	}

    public float CurrentScale
    {
        get
        {
            return currentScale;
        }
        set
        {
            if (currentScale == value) return;
            currentScale = value;
            startScale = value;
            targetScale = value;
            scaleLerp = 1;
            transform.localScale = new Vector3(currentScale, currentScale, currentScale);
        }
    }


	public void Enable()
	{
		if (isEnabled) return;

		// Uses the object cached in Awake. Deactivating it also stops Update, so any transition
		// pauses.
		myGameObject.SetActive(true);
		isEnabled = true;
	}

	public void Disable()
	{
		if (!isEnabled) return;

		myGameObject.SetActive(false);
		isEnabled = false;
	}

	void Awake()
	{
		myGameObject = gameObject;
		materials = MaterialHelper.GetAllMaterials(myGameObject);
		SetTintColor(targetColor);
    }

	public void SetTargetColor(Color targetColor)
	{
		this.targetColor = targetColor;
		startColor = currentColor;
		colorLerp = 0;
    }

    public void SetTargetScale(float targetScale)
    {
        this.targetScale = targetScale;
        startScale = currentScale;
        scaleLerp = 0;
    }

	void SetTintColor(Color color)
	{
		foreach (Material material in materials)
		{
			material.SetColor("_TintColor", color);
		}
	}

	void Update()
	{
		if (targetColor != currentColor)
		{
			colorLerp = Mathf.Clamp01(colorLerp + (Time.deltaTime / transitionSpeed));

            currentColor = Color.Lerp(startColor, targetColor, colorLerp);
			SetTintColor(currentColor);

			if (colorLerp == 1 && OnLerpComplete != null)
			{
				OnLerpComplete(this, null);
			}
		}

        if (targetScale != currentScale)
        {
            scaleLerp = Mathf.Clamp01(scaleLerp + (Time.deltaTime / transitionSpeed));

            currentScale = Mathf.Lerp(startScale, targetScale, scaleLerp);

            transform.localScale = new Vector3(currentScale, currentScale, currentScale);

            // Colour and scale report completion separately, so changing both can raise the event
            // twice.
            if (scaleLerp == 1 && OnLerpComplete != null)
            {
                OnLerpComplete(this, null);
            }
        }

	}

}
