/*
 * Shows a text label as a floating screen-space particle. Start renders the label to a texture
 * and, after an optional delay, unlocks it. Each unlocked frame then raises the label and updates
 * its fade until Die removes the object and the texture.
 */
using UnityEngine;
using System;

public class TextParticle : MonoBehaviour 
{	
	public Color labelColor = Color.white;
	public string labelText = string.Empty;
	public float delay;
	
	private float lifeSpanTime = 3f;
	private float fadeInTime = 0.5f;
	private float ascendingTime = 8f;
	
	private float elapsedLifeTime = 0f;
	private float alpha = 0f;
	
	private Texture2D particleTexture;
	private Vector2 labelSize = Vector2.zero;
	private bool locked = true;
	private Vector2 ascendOffset = Vector2.zero;
	
	private void Awake() {
		
	}
	
	private void Start() {	
		particleTexture = GRPCore.Instance.textureUtility.TextToTexture2D(labelText, new Color(0.9f, 0.9f, 1f, 1f), LCFontSize._32, LCFont.Noa, -1, true, true, false);
		if(this.particleTexture != null) {
			this.labelSize = new Vector2(this.particleTexture.width, this.particleTexture.height);
		}
		
		// Do we have to delay ?
		if(this.delay == 0f) {
			this.locked = false;
		}
		else {
			// Until Unlock runs after `delay` seconds, Update and OnGUI do nothing.
			this.Invoke("Unlock", this.delay);
		}	
	}
	
	private void Unlock() {
		this.locked = false;
	}
	
	private void Update() {
		if(this.locked) {
			return;
		}
		
		// Offset is in viewport units, so over the 3-second lifespan the label rises about 0.375
		// of the screen height.
		this.ascendOffset.y += ((Time.deltaTime)/this.ascendingTime);	
		
		this.handleLifeTime();
	}
	
	private void handleLifeTime() {
		this.elapsedLifeTime += Time.deltaTime;
		
		if(this.elapsedLifeTime < this.fadeInTime) {
			this.alpha += Time.deltaTime/this.fadeInTime;
		}
		else {
			if(this.elapsedLifeTime > this.lifeSpanTime) {
				this.Die();
				return;
			}
			
			// For example, at 1.5 s alpha is 1 - 1.5/2.5 = 0.4.
			this.alpha = 1f - (this.elapsedLifeTime/(this.lifeSpanTime - this.fadeInTime));
		}
	}
	
	private void OnGUI() {
		if(this.locked || this.particleTexture == null) {
			return;
		}
		
		// OnGUI runs once per GUI event, so drawing only on Repaint avoids extra draws.
		if(Event.current.type != EventType.Repaint) {
			return;
		}
		
		GUI.color = new Color(1, 1, 1, this.alpha);
		
		float xOffset = -this.labelSize.x/2f;
		Vector2 pos = Camera.main.WorldToViewportPoint(this.gameObject.transform.position);
		
		pos += this.ascendOffset;
		
		// Viewport y grows upward while GUI y grows downward, hence Screen.height minus.
		GUI.DrawTexture(new Rect(xOffset + pos.x * Screen.width, Screen.height - pos.y * Screen.height, this.labelSize.x, this.labelSize.y), this.particleTexture);
		GUI.color = Color.white;
	}
	
	private void Die() {
		this.CancelInvoke();
		UnityEngine.Object.Destroy(this.gameObject);
		
		if(this.particleTexture != null) {
			UnityEngine.Object.Destroy(this.particleTexture);
		}
	}
}
