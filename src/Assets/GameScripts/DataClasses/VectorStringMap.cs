/*
 * Serializable text entry holding a string, a 2D position and a size that defaults to
 * LCFontSize._20.
 */
using UnityEngine;
using System;

[Serializable]
public class VectorStringMap
{
    [SerializeField]
    public string text;

    [SerializeField]
    public Vector2 position;

    [SerializeField]
    public LCFontSize textSize = LCFontSize._20;
}
