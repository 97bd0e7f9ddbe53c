using UnityEngine;

public class StewardessBadge : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void StartAnimation()
	{
		this.animation.Play();
	}
}
