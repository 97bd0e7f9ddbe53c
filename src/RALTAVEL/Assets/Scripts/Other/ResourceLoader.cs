/*
 * Keeps one scene-persistent texture loader and exposes its assets as Texture2D by string key.
 */
using UnityEngine;

public class TextureResourceLoader : JITResourceLoader
{
	protected override void Awake()
	{
        // If another object of this runtime type exists, this GameObject is destroyed and
        // base.Awake is skipped.
        if (FindObjectsOfType(GetType()).Length>1)
        {
            Destroy(gameObject);
            return;
        }
		DontDestroyOnLoad(gameObject);
		base.Awake();
	}

	new public Texture2D this[string Key]
	{
		// A non-Texture2D asset makes the cast throw InvalidCastException, while a null result
		// passes through as null.
		get { return (Texture2D)GetAssetByKey(Key, true); }
	}
}
