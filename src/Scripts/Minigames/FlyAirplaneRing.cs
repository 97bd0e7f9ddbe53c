/*
 * Controls one ring object. On Start it finds the flight_ring child, caches its renderers and
 * legacy Animation, and freezes the init clip at its first frame so that clip can be scrubbed by
 * hand. Activate reveals the ring and restarts its age. Update then sets markedForDeletion once
 * age passes lifetime, or once the ring is collected and its animation has stopped.
 */
using UnityEngine;

public class FlyAirplaneRing : MonoBehaviour
{
    private Transform flightRing;
    private Animation cAnimation;
    private AnimationState aniStateInit;

    public bool collected = false;

    public float lifetime = 22.0f;

    public bool isActive = false;
    public bool markedForDeletion = false;

    public int originalIndexNumber = 0;

    public float animationPercentage = 0f;
    public float age = 0f;
    private Renderer[] ringRenderers;

    void Start()
    {
        isActive = false;

        flightRing = transform.Find("flight_ring");

        if (flightRing != null)
        {
            ringRenderers = flightRing.GetComponentsInChildren<Renderer>();
            cAnimation = flightRing.animation;

            cAnimation["init"].weight = 2;
            cAnimation["end"].weight = 2;

            // Set idle frame
            cAnimation["init"].speed = 0;
            // Speed 0 holds init at normalizedTime 0; SetAnimationPercentage then drives the frame
            // by hand through aniStateInit.
            cAnimation["init"].normalizedTime = 0;
            cAnimation["init"].enabled = true;

            aniStateInit = cAnimation["init"];
        }
    }

    void Update()
    {
        if (isActive)
        {
            age += Time.deltaTime;

            // Mark for deletion if lives longer than its lifetime
            if (age > lifetime)
            {
                markedForDeletion = true;
            }
        }

        if (collected && !cAnimation.isPlaying)
        {
            markedForDeletion = true;
        }
    }

    public void Dispose()
    {
        flightRing = null;
        cAnimation = null;
        aniStateInit = null;
        ringRenderers = null;
    }

    public void Activate()
    {
        // Does nothing if flight_ring wasn't found or the ring is already active, so a repeat call
        // doesn't reset age.
        if (flightRing != null && !isActive)
        {
            flightRing.gameObject.SetActive(true);

            foreach(var r in ringRenderers){
                r.enabled = true;
            }

            isActive = true;

            age = 0;
        }
    }

    public void PlayAnimation(string animationID){
        if(cAnimation != null){
            cAnimation.Play(animationID);
        }
    }

    public void SetAnimationPercentage(float p)
    {
        if (aniStateInit != null)
        {
            // Eases toward p at a rate of 10 per second instead of jumping: from 0 toward p = 1
            // with deltaTime 0.02, one call moves it to 0.2. The clamp keeps normalizedTime in
            // 0..1, while the stored value itself is not clamped.
            animationPercentage += (p - animationPercentage) * Time.deltaTime * 10f;
            aniStateInit.normalizedTime = Mathf.Clamp01(animationPercentage);
        }
    }

    public void SetColor(Color color){
        var materials = MaterialHelper.GetAllMaterials(this.gameObject);
        foreach (Material m in materials)
        {
            m.SetColor("_Color", color);
        }
    }
}
