/*
 * Serializable transition screen data: a background path and positioned text entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TransitionScreen
{
    public string backgroundPath;

    [SerializeField]
    public List<VectorStringMap> stringMapper;
}
