/*
 * Each time the object is enabled, rewinds every Animation on it and its children, waits delay
 * seconds, then plays them all.
 */
using System.Collections;
using UnityEngine;

public class PlayAnimationOnEnable : MonoBehaviour
{
    public float delay;

    void OnEnable()
    {
        StartCoroutine(ActivateAfterDelay());
    }

    IEnumerator ActivateAfterDelay()
    {
        Animation[] animations = gameObject.GetComponentsInChildren<Animation>();
        
        foreach (Animation animation in animations)
        {
            animation.Rewind();
        }

        yield return new WaitForSeconds(delay);

        foreach(Animation animation in animations)
        {
            animation.Play();
        }
    }
}
