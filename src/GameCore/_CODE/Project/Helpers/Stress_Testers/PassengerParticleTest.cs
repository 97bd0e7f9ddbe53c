using UnityEngine;

public class PassengerParticleTest : MonoBehaviour
{
    ParticleSystem ps;

    // Use this for initialization
    void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
        int liveParticles = ps.GetParticles(particles);
#if DebugMode
        if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("Found " + liveParticles + " active particles.");
#endif

        for (int i = 0; i < liveParticles; i++)
        {

            // Take the particle away from Drop Points
            if (particles[i].position.z > 5)
            {
                particles[i].velocity -= Vector3.up * 0.1f;
            }
            // Change the color of a few particles depending on their position.
            if (particles[i].position.x > 1)
            {
                particles[i].color = Color.red;
            }

            // Kill the particles that are far away from the center of the screen
            if (particles[i].position.x < -1)
            {
                particles[i].lifetime = 0.0f;
            }
        }

        ps.SetParticles(particles, liveParticles);
    }
}
