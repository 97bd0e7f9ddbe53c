/*
 * Downloads images from URLs with WWW on the social networking manager's coroutines and passes
 * each decoded texture and its URL to onPictureLoaded. loadingUrls stops a second request for a
 * URL while the first is still downloading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class PictureUrlLoader
{
	public PictureLoadedHandler onPictureLoaded;

	private List<string> loadingUrls = new List<string>();

	public PictureUrlLoader()
	{
	}

	public void LoadPicture(string url)
	{
		if (!this.loadingUrls.Contains(url))
		{
			this.loadingUrls.Add(url);
			GRPCore.Instance.socialNetworkingManager.StartCoroutine(this.loadProfilePicture(url));
		}
	}

	private IEnumerator loadProfilePicture(string url)
	{
		Texture2D thumb = new Texture2D(50, 50);
		WWW www = new WWW(url);
		while (!www.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		// LoadImage resizes the 50 by 50 placeholder to the downloaded image's own size.
		thumb.LoadImage(www.bytes);
		if (this.loadingUrls.Contains(url))
		{
			this.loadingUrls.Remove(url);
		}
		if (this.onPictureLoaded != null)
		{
			this.onPictureLoaded(thumb, url);
		}
		yield break;
	}
}
