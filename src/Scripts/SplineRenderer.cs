/*
 * Samples a smoothed path from the corner points into a LineRenderer and animates it through
 * material properties: fade in, fade out, a continuous pulse and a single pulse. Awake finds or
 * adds the renderer and hides it. Init builds PathPoints once, copies them into the renderer, sets
 * alpha to zero and scales the detail texture by the path's length. Fades are iTween value tweens
 * that call back into this component by method name, while Update writes the pulse value each
 * frame. Alpha, cutoff, pulse and color writes return early when the renderer or its material is
 * missing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SplineRenderer : MonoBehaviour
{
    public bool debug = false;
    public Vector3[] corners;

    public int bezierPointAmount = 20;
    public int bezierSmoothness = -1;

    public int cardinalSubDivs = 3;
    public float cardinalTension = 0.1f;

    public CurveType curveType = CurveType.bezier;
    public LineRenderer lineRenderer;

    public float connectionDetailTextureTiling = 0.5f;

    public Vector3[] PathPoints;

    public float FadeInTime = 0.65f;
    public float FadeOutTime = 1f;
    public float PulseTime = 0.333f;
    private bool doPulse = false;
    private bool doPulseOnce = false;
    private float pulseOnceDuration = 1f;
    private float pulseStartTime = 0f;
    private float pulseOnceLerp = 0f;

    #region top-level
    // Use this for initialization
    void Awake()
    {
        // A LineRenderer on a child is used before a new one is added to this object, and either
        // stays disabled until FadeIn turns it on.
        if (lineRenderer == null)
        {
            lineRenderer = gameObject.GetComponentInChildren<LineRenderer>();
        }
        if (lineRenderer == null)
        {
            lineRenderer = gameObject.AddComponent<LineRenderer>();
        }
        lineRenderer.enabled = false;
    }
    void Start()
    {
        Init();
    }

    /// <summary>
    /// Guards Init so Start and a manual call don't rebuild twice; UpdateFromChildren and
    /// UpdateFromCorners clear it to force a rebuild.
    /// </summary>
    bool isInited = false;
    public void Init()
    {
        if (isInited)
        {
            return;
        }
        isInited = true;
        // For a curve type that is neither bezier nor cardinal, CreateSmoothCurve hands back the
        // current PathPoints unchanged.
        PathPoints = CreateSmoothCurve(curveType);
        lineRenderer.SetVertexCount(PathPoints.Length);
        for (var i = 0; i < PathPoints.Length; i++)
        {
            lineRenderer.SetPosition(i, PathPoints[i]);
        }
        // The rebuilt line starts fully transparent until a fade or SetAlpha raises it.
        SetAlpha(0f);
        CalcDetailTextureTiling();
    }

    private void CalcDetailTextureTiling()
    {
        if (PathPoints.Length > 0)
        {
            int num = PathPoints.Length;
            float len = 0f;
            // Sums the segment lengths so the detail texture repeats per world unit; points
            // (0,0,0), (3,4,0), (3,4,2) give 5 + 2 = 7, and with tiling 0.5 the texture scale is
            // (3.5, 1).
            for (int i = 1; i < num; i++)
            {
                len += (PathPoints[i] - PathPoints[i - 1]).magnitude;
            }
            lineRenderer.material.SetTextureScale("_DetailTexture", new Vector2(len * connectionDetailTextureTiling, 1f));
        }
    }

    Vector3[] CreateSmoothCurve(CurveType type)
    {
        Vector3[] curvePoints = PathPoints;
        switch (type)
        {
            case CurveType.bezier:
                curvePoints = CurveBezier.PlotLine((LinearPath)corners, bezierPointAmount, bezierSmoothness, debug);
                break;
            case CurveType.cardinal:
                curvePoints = CurveCardinal.PlotLine(corners, cardinalSubDivs, cardinalTension, true, 0.5f);
                break;
            default:
                break;
        }
        return curvePoints;
    }
    #endregion

    #region coroutine-level
    [ContextMenu("Update Line-renderer from Children")]
    public void UpdateFromChildren()
    {
        List<Vector3> points = new List<Vector3>();
        // Enumerating a Transform visits its direct children in hierarchy order, so their order
        // defines the corner order.
        foreach (Transform item in transform)
        {
            points.Add(item.position);
        }
        corners = points.ToArray();
        isInited = false;
        Init();
    }
    [ContextMenu("Update Line-renderer from Corners")]
    public void UpdateFromCorners()
    {
        isInited = false;
        Init();
    }
    [ContextMenu("Draw Corners")]
    void DebugDrawCorners()
    {
        if (PathPoints != null)
        {
            foreach (Vector3 vector3 in PathPoints)
            {
                Debug.DrawRay(vector3, Vector3.up * 5, Color.white, 10f);
            }
        }
    }
    #endregion

    #region state-setters
    /// <summary>
    /// Clears all coroutines and draws nothing.
    /// </summary>
    public void Disable()
    {
        // Resets pulse, alpha and visibility and stops any running fade tween on this object.
        StopPulse();
        SetAlpha(0f);
        lineRenderer.enabled = false;
        iTween.Stop(gameObject);
    }

    [ContextMenu("Fade in")]
    void doFadeIn()
    {
        FadeIn();
    }
    /// <summary>
    /// Fades the line-renderer in with the default time
    /// </summary>
    public void FadeIn(float FadeInTime = -1f)
    {
        iTween.Stop(gameObject);
        lineRenderer.enabled = true;
        // The -1 default means use the component's FadeInTime; any other value of zero or less
        // shows the line at once.
        float _FadeInTime = (FadeInTime != -1f) ? FadeInTime : this.FadeInTime;
        if (_FadeInTime > 0f)
        {
            SetAlpha(0f);
            SetCutoff(0f);
            // iTween calls the method named by onupdate, so renaming UpdateFadeIn breaks the fade.
            Hashtable table = iTween.Hash(
                "from", 0f,
                "to", 1f,
                "time", _FadeInTime,
                "onupdate", "UpdateFadeIn",
                "easetype", iTween.EaseType.easeInQuad);
            iTween.ValueTo(gameObject, table);
        }
        else
        {
            SetAlpha(1f);
            SetCutoff(1f);
        }
    }
    void UpdateFadeIn(float value)
    {
        // Alpha reaches 1 at a third of the tween while the cutoff follows it linearly; value 0.2
        // gives alpha 0.6 and cutoff 0.2.
        SetAlpha(Mathf.Clamp01(value * 3f));
        SetCutoff(value);
    }

    [ContextMenu("Fade out")]
    public void FadeOut()
    {
        iTween.Stop(gameObject);
        SetAlpha(1f);
        SetCutoff(1f);
        // When the tween finishes, DisableLineRenderer is called by name to hide the renderer.
        Hashtable table = iTween.Hash(
            "from", 1f,
            "to", 0f,
            "time", FadeOutTime,
            "onupdate", "UpdateFadeOut",
            "oncomplete", "DisableLineRenderer",
            "easetype", iTween.EaseType.easeInOutCubic);
        iTween.ValueTo(gameObject, table);
    }
    void UpdateFadeOut(float value)
    {
        SetAlpha(value);
    }
    void DisableLineRenderer()
    {
        lineRenderer.enabled = false;
    }

    [ContextMenu("Start Pulse")]
    public void StartPulse()
    {
        doPulse = true;
        pulseStartTime = Time.realtimeSinceStartup;
    }
    [ContextMenu("Stop Pulse")]
    public void StopPulse()
    {
        doPulse = false;
        // Writing zero clears any pulse left in the material.
        pulseStartTime = 0f;
        SetPulseLerp(0f);
    }
    public void PulseOnce(float duration = 1f)
    {
        doPulseOnce = true;
        pulseOnceDuration = duration;
        pulseOnceLerp = 0f;
        SetPulseLerp(0f);
    }

    public void Update()
    {
        // A single pulse takes priority over the continuous pulse until it finishes.
        if (doPulseOnce)
        {
            pulseOnceLerp += Time.deltaTime / pulseOnceDuration;
            // The first input rises from 0 to 1 over the first half of the pulse and the second
            // stays at 1 until the halfway point, then falls to 0; at pulseOnceLerp 0.25 the
            // inputs are 0.5 and 1 (clamped from 1.5).
            float mag1 = MathHelper.EaseInOutQ(Mathf.Clamp01(pulseOnceLerp * 2f), 0f, 1f, 1f);
            float mag2 = MathHelper.EaseInOutQ(Mathf.Clamp01(2f - pulseOnceLerp * 2f), 0f, 1f, 1f);
            SetPulseLerp(mag1 * mag2);
            if (pulseOnceLerp >= 1f)
            {
                doPulseOnce = false;
            }
        }
        else if (doPulse)
        {
            // The absolute sine repeats every PulseTime seconds, so 0.333 gives one 0 to 1 to 0
            // swell per 0.333 s; it uses real time, so it ignores Time.timeScale.
            SetPulseLerp(Mathf.Abs(Mathf.Sin((Time.realtimeSinceStartup - pulseStartTime) * Mathf.PI / PulseTime)));
        }
    }
    #endregion

    #region shader-setters
    public void SetMainColor(Color mainColor)
    {
        if (lineRenderer == null || lineRenderer.material == null)
        {
            return;
        }
        lineRenderer.material.SetColor("_MainColor", mainColor);
    }

    public void SetPulseColor(Color pulseColor)
    {
        if (lineRenderer == null || lineRenderer.material == null)
        {
            return;
        }
        lineRenderer.material.SetColor("_PulseColor", pulseColor);
    }
    #endregion

    #region shader-property-setters
    void SetAlpha(float alpha)
    {
        if (lineRenderer == null || lineRenderer.material == null)
        {
            return;
        }
        lineRenderer.material.SetFloat("_Alpha", alpha);
    }

    void SetCutoff(float cutoff)
    {
        if (lineRenderer == null || lineRenderer.material == null)
        {
            return;
        }
        lineRenderer.material.SetFloat("_CutoffValue", cutoff);
    }

    void SetPulseLerp(float lerp)
    {
        if (lineRenderer == null || lineRenderer.material == null)
        {
            return;
        }
        lineRenderer.material.SetFloat("_PulseLerp", lerp);
    }
    #endregion

    private void OnDrawGizmos()
    {
        if (debug && corners != null && corners.Length > 1)
        {
            // Draws the raw corner polygon, not the smoothed PathPoints, when debug is on.
            for (int i = 0; i < corners.Length - 1; i++)
            {
                Debug.DrawLine(corners[i], corners[i + 1], Color.white);
            }
        }
    }
}
