/*
 * Fades the alpha of the material's "_RampColor" colour in or out on an Element2D while keeping
 * its RGB unchanged. The constructor puts the material on the subject and passes the blink speed
 * to the shader's "_Speed" property. startFade chooses the direction, and update must run every
 * frame to move alpha by fadeSpeed per second. When a fade-out reaches zero, blinking stops and
 * later updates clear the subject's material.
 */
using System;
using UnityEngine;

/// <summary>
/// BlinkItem
/// Make a light blink
/// </summary>
public class BlinkItem
{
    public Boolean isBlinking;
    public Boolean isFadeIn = false;
    public Boolean isFadeOut = false;
    public Material cloneMaterial;
    public Element2D subject;
    public float fadeSpeed = 2.0f;
    
	/// <summary>
	/// Shader colour property whose alpha channel is the one faded.
	/// </summary>
	private string changeShaderColor = "_RampColor";
	private float blinkSpeed = 1.0f;

    public BlinkItem(Material copyMaterial, Element2D blinkSubject, float speed)
    {
		this.blinkSpeed = speed;

        subject = blinkSubject;
        cloneMaterial = copyMaterial;
        // The subject and cloneMaterial hold the same Material reference, so each SetColor below
        // shows directly on the subject.
        subject.material = cloneMaterial;
		cloneMaterial.SetFloat("_Speed", blinkSpeed);

		this.isBlinking = true;
    }

    public void update()
    {
        if (isBlinking == true)
        {
            if (isFadeIn == true)
            {
                Color newColor;

                // Alpha can pass 1 by up to one step before this check sets it back to 1. For
                // example, with fadeSpeed 2 and deltaTime 0.016, alpha rises 0.032 a frame, so
                // going from 0 to 1 takes about 31 frames.
                if (cloneMaterial.GetColor(changeShaderColor).a >= 1.0f)
                {
                    newColor = new Color(cloneMaterial.GetColor(changeShaderColor).r, cloneMaterial.GetColor(changeShaderColor).g,
                                    cloneMaterial.GetColor(changeShaderColor).b, 1.0f);
                    isFadeIn = false;
                }
                else
                {
                    newColor = new Color(cloneMaterial.GetColor(changeShaderColor).r, cloneMaterial.GetColor(changeShaderColor).g,
                                    cloneMaterial.GetColor(changeShaderColor).b, cloneMaterial.GetColor(changeShaderColor).a + (fadeSpeed * Time.deltaTime));
                }

                cloneMaterial.SetColor(changeShaderColor, newColor);
            }
            else if (isFadeOut == true)
            {
                Color newColor;

                if (cloneMaterial.GetColor(changeShaderColor).a <= 0.0f)
                {
                    newColor = new Color(cloneMaterial.GetColor(changeShaderColor).r, cloneMaterial.GetColor(changeShaderColor).g,
                                    cloneMaterial.GetColor(changeShaderColor).b, 0.0f);
                    isFadeOut = false;
                    // Ending the fade-out also ends blinking, so later updates take the else
                    // branch.
                    isBlinking = false;
                }
                else
                {
                    newColor = new Color(cloneMaterial.GetColor(changeShaderColor).r, cloneMaterial.GetColor(changeShaderColor).g,
                                    cloneMaterial.GetColor(changeShaderColor).b, cloneMaterial.GetColor(changeShaderColor).a - (fadeSpeed * Time.deltaTime));
                }

                cloneMaterial.SetColor(changeShaderColor, newColor);
            }
        }
        else
        {
            // Runs on every update after blinking stops, not only once.
            subject.material = null;
        }
    }

    public void startFade(string action)
    {
        // ToLower makes the match case-insensitive, and any other string changes nothing.
        if (action.ToLower() == "in")
        {
            isFadeIn = true;
            isFadeOut = false;

            // A fade-in always restarts from alpha 0.
            Color newColor = new Color(cloneMaterial.GetColor(changeShaderColor).r, cloneMaterial.GetColor(changeShaderColor).g,
                                    cloneMaterial.GetColor(changeShaderColor).b, 0.0f);

            cloneMaterial.SetColor(changeShaderColor, newColor);
        }
        else if (action.ToLower() == "out")
        {
            // A fade-out starts from the current alpha, so it can cut a fade-in short.
            isFadeIn = false;
            isFadeOut = true;
        }
    }
}
