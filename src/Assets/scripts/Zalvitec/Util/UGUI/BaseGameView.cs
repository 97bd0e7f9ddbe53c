/*
 * Fades a view in or out by tweening a stored alpha between 0 and 1 with iTween. Each call first
 * stops any tween running on this GameObject, so a new fade replaces the old one. At every step
 * iTween calls updateAlpha, and at the end it calls OnShowComplete or OnHideComplete, which
 * subclasses override. Nothing in this class applies alpha to rendering.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Classe de base pour toutes les fenetre dans le jeu
/// </summary>
[System.Serializable]
public class BaseGameView : MonoBehaviour
{
	#region variable

	[SerializeField]
	protected float alpha;
	
	[SerializeField] 
	protected int depth = -1000; // default depth
		
	[SerializeField]
	protected iTween.EaseType easeType = iTween.EaseType.easeInOutQuad;
	
	#endregion

	#region accesseur
    #endregion

    #region function
	
	public void Show( float fadeTime = 0.5f )
	{	
		alpha = 0f;
		iTween.Stop( gameObject );
		// The callbacks are passed by name as strings, so renaming updateAlpha or the completion
		// hooks breaks the fade without a compile error.
		Hashtable _tweenParams = iTween.Hash("from", 0.0f, "to", 1f, "time", fadeTime, "onupdate", "updateAlpha", "oncomplete", "OnShowComplete", "easetype", easeType);
		iTween.ValueTo( gameObject, _tweenParams );
	}

	public void Hide( float fadeTime = 0.5f  )
	{
		alpha = 1f;
		iTween.Stop( gameObject );
		Hashtable _tweenParams = iTween.Hash("from", 1f, "to", 0f, "time", fadeTime, "onupdate", "updateAlpha", "oncomplete", "OnHideComplete", "easetype", easeType);
		iTween.ValueTo( gameObject, _tweenParams );
	}
		
	private void updateAlpha(float newAlpha)
	{
		alpha = newAlpha;
	}

	protected virtual void OnHideComplete()
	{
	}
	
	protected virtual void OnShowComplete()
	{ 
	}
    #endregion
}
