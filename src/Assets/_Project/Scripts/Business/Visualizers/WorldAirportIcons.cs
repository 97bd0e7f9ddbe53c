using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draws an icon with the airport code on every airport that faces the camera on the globe, and tells which airport
/// label the player tapped. Owned, not owned and disabled (destroyed by a world event) airports get their own icon.
/// </summary>
public class WorldAirportIcons : MonoBehaviour
{
	private class AirportLabel
	{
		public AirportWO airport;
		public Texture2D nameTexture;
		public int nameWidth;
		public int nameHeight;
		public Rect rect;
		public bool onScreen;
	}

	public int GUIDepth = 0;
	public float fadeSpeed = 3f;

	//airports further round the globe than this angle (seen from the camera) are not drawn
	public float maxViewAngle = 60f;
	public Vector2 iconSize = new Vector2(32f, 32f);

	//texture keys of the icons
	public string ownedIconKey = "WorldAirportIcon_owned";
	public string lockedIconKey = "WorldAirportIcon_locked";
	public string disabledIconKey = "WorldAirportIcon_disabled";

	private List<AirportLabel> labels = new List<AirportLabel>();
	private bool isShown = true;
	private float alpha = 1f;

	public void Show()
	{
		isShown = true;
	}

	/// <summary>
	/// Hides the icons, at once or fading out.
	/// </summary>
	public void Hide(bool instant = true)
	{
		isShown = false;
		if (instant)
		{
			alpha = 0f;
		}
	}

	/// <summary>
	/// The airport (not disabled) whose label is at this GUI position (top left origin), or null.
	/// </summary>
	public AirportWO TryTapLabel(Vector2 guiPosition)
	{
		return FindLabel(guiPosition, false);
	}

	/// <summary>
	/// The disabled airport whose label is at this GUI position (top left origin), or null.
	/// </summary>
	public AirportWO TryTapDestroyedLabel(Vector2 guiPosition)
	{
		return FindLabel(guiPosition, true);
	}

	private AirportWO FindLabel(Vector2 guiPosition, bool disabled)
	{
		if (alpha <= 0f || !isShown)
		{
			return null;
		}

		//the last drawn label is on top
		int i = labels.Count;
		while (--i > -1)
		{
			AirportLabel label = labels[i];
			if (label.onScreen && label.airport.IsDisabled == disabled && label.rect.Contains(guiPosition))
			{
				return label.airport;
			}
		}
		return null;
	}

	private void Update()
	{
		float target = isShown ? 1f : 0f;
		if (alpha != target)
		{
			alpha = (alpha < target) ? Mathf.Min(target, alpha + Time.deltaTime * fadeSpeed) : Mathf.Max(target, alpha - Time.deltaTime * fadeSpeed);
		}
	}

	private void LateUpdate()
	{
		UpdateLabels();
	}

	/// <summary>
	/// Places the labels where the camera (moved in Update) now sees the airports.
	/// </summary>
	private void UpdateLabels()
	{
		Camera cam = Camera.main;
		if (cam == null || AMCore.Instance.worldData == null || AMCore.Instance.worldData.airports == null)
		{
			return;
		}

		List<AirportWO> airports = AMCore.Instance.worldData.airports;
		bool inWorld = AMCore.Instance.gameLayerManager == null || AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world;
		Vector3 camPos = cam.transform.position;

		for (int i = 0; i < airports.Count; i++)
		{
			AirportWO airport = airports[i];
			AirportLabel label = (i < labels.Count) ? labels[i] : null;
			if (label == null || label.airport != airport)
			{
				label = CreateLabel(airport);
				if (i < labels.Count)
				{
					DisposeLabel(labels[i]);
					labels[i] = label;
				}
				else
				{
					labels.Add(label);
				}
			}

			label.onScreen = false;
			if (!inWorld || Vector3.Angle(airport.WorldPosition, camPos) > maxViewAngle)
			{
				continue;
			}

			Vector3 screenPos = cam.WorldToScreenPoint(airport.WorldPosition);
			if (screenPos.z < 0f)
			{
				continue;
			}

			float guiX = screenPos.x;
			float guiY = Screen.height - screenPos.y;
			float width = Mathf.Max(iconSize.x, label.nameWidth);
			label.rect = new Rect(guiX - width / 2f, guiY - iconSize.y, width, iconSize.y + label.nameHeight);
			label.onScreen = label.rect.xMax > 0f && label.rect.x < Screen.width && label.rect.yMax > 0f && label.rect.y < Screen.height;
		}

		while (labels.Count > airports.Count)
		{
			DisposeLabel(labels[labels.Count - 1]);
			labels.RemoveAt(labels.Count - 1);
		}
	}

	private AirportLabel CreateLabel(AirportWO airport)
	{
		AirportLabel label = new AirportLabel();
		label.airport = airport;
		label.nameTexture = GRPCore.Instance.textureUtility.TextToTexture2D(airport.Key, out label.nameWidth, out label.nameHeight, Color.white, LCFontSize._18, LCFont.Noa);
		return label;
	}

	private void DisposeLabel(AirportLabel label)
	{
		if (label.nameTexture != null)
		{
			GRPCore.Instance.textureUtility.TryDestroySafely(ref label.nameTexture, false);
		}
	}

	private void OnGUI()
	{
		if (alpha <= 0f || Event.current.type != EventType.Repaint)
		{
			return;
		}

		GUI.depth = GUIDepth;
		GUI.color = new Color(1f, 1f, 1f, alpha);

		for (int i = 0; i < labels.Count; i++)
		{
			AirportLabel label = labels[i];
			if (!label.onScreen)
			{
				continue;
			}

			string iconKey = label.airport.IsDisabled ? disabledIconKey : (label.airport.Owned ? ownedIconKey : lockedIconKey);
			Texture2D icon = GRPCore.Instance.textureLoader[iconKey];
			float centerX = label.rect.x + label.rect.width / 2f;

			if (icon != null)
			{
				GUI.DrawTexture(new Rect(centerX - iconSize.x / 2f, label.rect.y, iconSize.x, iconSize.y), icon);
			}
			if (label.nameTexture != null)
			{
				GUI.DrawTexture(new Rect(centerX - label.nameWidth / 2f, label.rect.y + iconSize.y, label.nameTexture.width, label.nameTexture.height), label.nameTexture);
			}
		}

		GUI.color = Color.white;
	}

	private void OnDestroy()
	{
		for (int i = 0; i < labels.Count; i++)
		{
			DisposeLabel(labels[i]);
		}
		labels.Clear();
	}
}
