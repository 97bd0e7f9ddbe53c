using UnityEngine;

/// <summary>
/// Destroys the game object this is attached to as soon as it wakes up
/// </summary>
public class DestroyOnPlatformAndroid : MonoBehaviour
{
	private void Awake()
	{
		// Unity performs this destroy at the end of the current frame, not immediately.
		Destroy(base.gameObject);
	}
}
