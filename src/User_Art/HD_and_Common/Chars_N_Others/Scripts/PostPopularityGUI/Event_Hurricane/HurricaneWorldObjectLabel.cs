/*
 * Draws a small icon label for a hurricane-event world object through a shader material that
 * receives the current alpha and replenish progress on each draw. InitAsAirport flattens a
 * protection icon and the airport key text into a new 64x64 texture. InitAsAirplane uses a loaded
 * texture as it is. Dispose destroys the texture only when this label built it.
 */
using System;

public class HurricaneWorldObjectLabel : Element2D
{
	private UnityEngine.Material mat;

	public float replenish;

	private int worldObjectID;

	private bool doDestroyTexture;

	public UnityEngine.Vector2 labelOffset = UnityEngine.Vector2.zero;

	/// <summary>
	/// Labels start invisible, fully transparent and without mouse-over toggling until shown
	/// elsewhere.
	/// </summary>
	public HurricaneWorldObjectLabel()
	{
		this.alpha = 0f;
		this.visible = false;
		this.toggleMouseOver = false;
	}

	public void InitAsAirport(string Key, int worldObjectID)
	{
		this.worldObjectID = worldObjectID;
		this.nameID = "hurricaneAirportLabel_" + Key;
		this.mat = AMCore.Instance.libraries.worldEvents.AirportLabelMaterial;
		FlattenTextureData[] array = new FlattenTextureData[]
		{
			new FlattenTextureData(0, 0, GRPCore.Instance.textureLoader["event_protect02_64x64"], 1f),
			new FlattenTextureData(32, 40, Key, UnityEngine.Color.white, LCFont.Noa, LCFontSize._22, UnityEngine.TextAnchor.MiddleCenter, -1, false)
		};
		// This texture is created here, so Dispose must destroy it; the airplane path uses the
		// loader's texture and leaves this flag false.
		this.doDestroyTexture = true;
		this.InitElement2D(UnityEngine.Vector2.zero, GRPCore.Instance.textureUtility.FlattenTexture(64, 64, array, true, true, true));
		this.labelOffset = new UnityEngine.Vector2(32f, 65f);
	}

	public void InitAsAirplane(int worldObjectID)
	{
		this.worldObjectID = worldObjectID;
		this.nameID = "hurricaneAirplaneLabel_" + worldObjectID;
		this.mat = AMCore.Instance.libraries.worldEvents.AirplaneLabelMaterial;
		this.InitElement2D(UnityEngine.Vector2.zero, GRPCore.Instance.textureLoader["event_return_plain_64x64"]);
		this.labelOffset = new UnityEngine.Vector2(32f, 65f);
	}

	/// <summary>
	/// Draws nothing until an Init method has set a texture; both Init methods also set mat, which
	/// must be non-null here.
	/// </summary>
	public override void DrawGUI(float posX, float posY, float alpha)
	{
		if (this.texture != null)
		{
			UnityEngine.Rect position = new UnityEngine.Rect(posX, posY, this.width, this.height);
			// Alpha and replenish are written to the material on every draw, so the latest
			// replenish value appears without re-initialising.
			this.mat.SetFloat("_Alpha", alpha);
			this.mat.SetFloat("_Progress", this.replenish);
			UnityEngine.Graphics.DrawTexture(position, this.texture, this.mat);
		}
	}

	public override void Dispose(bool unloadAllResources = false)
	{
		if (this.texture != null && this.doDestroyTexture)
		{
			UnityEngine.Object.Destroy(this.texture);
		}
		base.Dispose(unloadAllResources);
	}
}
