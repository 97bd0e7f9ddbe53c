/*
 * Shows a sprite inside the Element2D tree by drawing the frames of a SpriteUtilityHelper, which
 * lives on its own GameObject created when first needed. SetTargetSprite passes the sprite and
 * size to that helper. DrawGUI draws the helper's current frame at the frame's own size, and
 * Dispose destroys the helper's GameObject.
 */
using UnityEngine;

public class SpriteViewElement : Element2D
{
	SpriteUtilityHelper helper;
	public SpriteRenderer spriteRenderer;
	private void InitHelper() {
		if(helper == null) {
			GameObject spriteHelper = new GameObject("SpiteRenderHelper");
			helper = spriteHelper.AddComponent<SpriteUtilityHelper>();
		}
	}

	public void SetTargetSprite(SpriteRenderer spriteRenderer, int width, int height) {
		this.spriteRenderer = spriteRenderer;
		this.width = width;
		this.height = height;
		InitHelper();
		helper.SetTargetSprite(spriteRenderer, width, height);
	}

	public override void DrawGUI (float posX, float posY, float alpha) {
		InitHelper();
		RenderTexture currentFrame = helper.GetCurrentFrame();
		if(currentFrame != null) {
			if(alpha != 1f) {
				GUI.color = new Color(1f, 1f, 1f, alpha);
			}
			Rect drawRect = new Rect(posX, posY, currentFrame.width, currentFrame.height);
			GUI.DrawTexture(drawRect, currentFrame);
			// GUI.color is reset to white afterwards, not to any earlier tint.
			if(alpha != 1f) {
				GUI.color = Color.white;
			}
		}
	}

	public override void Dispose (bool unloadAllResources = false){
		base.Dispose (unloadAllResources);
		if(helper != null) {
			GameObject.Destroy(helper.gameObject);
		}
	}
}
