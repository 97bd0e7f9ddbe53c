/*
 * Draws lines, squares and rectangles with immediate-mode GL through one lazily built
 * vertex-colour material. BeginGroup and EndGroup set static clipping state that only DrawLine
 * reads; it clips through segment_rect_intersection, which uses the Liang–Barsky test in
 * clip_test. SetFontSizes only inspects a skin by reflection and logs.
 */
using UnityEngine;
using System.Reflection;

public class GUIHelper
{
	protected static bool clippingEnabled;
	protected static Rect clippingBounds;
	protected static Material material;

	public GUIHelper() {
	}

	/// <summary>
	/// Uses GUI.skin when no skin is passed, then reads the fields of the skin's runtime type. At
	/// log level DebugInfos or higher, it logs the name of each field whose type is GUISkin.
	/// </summary>
	public static void SetFontSizes(int size, GUISkin skin = null) {
		if (skin == null) {
			skin = GUI.skin;
		}
		
		var skinType = typeof(GUISkin);
		var bindings = BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic
			| BindingFlags.FlattenHierarchy | BindingFlags.InvokeMethod | BindingFlags.CreateInstance | BindingFlags.GetField | BindingFlags.SetField
			| BindingFlags.GetProperty | BindingFlags.SetProperty | BindingFlags.PutDispProperty | BindingFlags.PutRefDispProperty | BindingFlags.ExactBinding
			| BindingFlags.SuppressChangeType | BindingFlags.OptionalParamBinding | BindingFlags.IgnoreReturn;
		var fields = skin.GetType().GetFields(bindings);
		foreach(var field in fields) {
			if (field.FieldType == skinType) {
				if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
					Debug.Log("Field " + field.Name);
			}
		}
	}

	/// <summary>
	/// One Liang–Barsky step, where p is the signed direction along an axis and q is the distance
	/// to an edge. If p&lt;0, it may raise the entry fraction u1; if p&gt;0, it may lower the exit
	/// fraction u2; if p==0 the segment is parallel and is rejected only when q&lt;0. It returns
	/// false when the visible interval becomes empty.
	/// </summary>
	protected static bool clip_test(float p, float q, ref float u1, ref float u2) {
		bool retVal = true;
		float r;
		if(p < 0) {
			r = q / p;
			if(r > u2) {
				retVal = false; 
			} else if(r > u1) {
				u1 = r;
			}
		} else if(p > 0) {
			r = q / p;
			if(r < u1) {
				retVal = false;
			} else if(r < u2) {
				u2 = r;
			}
		} else if(q < 0) {
			retVal = false;
		}
		return retVal;
	}

	/// <summary>
	/// Example: x from -10 to 10 with bounds 0..100 gives dx=20. The first test gives
	/// r=-10/-20=0.5, so u1=0.5; the second gives r=110/20=5.5, so u2 stays 1 and p1 moves to x=0.
	/// </summary>
	protected static bool segment_rect_intersection(Rect bounds, ref Vector2 p1, ref Vector2 p2) {
		float u1 = 0, u2 = 1;
		float dx = p2.x - p1.x;
		if(clip_test(-dx, p1.x - bounds.xMin, ref u1, ref u2) && clip_test(dx, bounds.xMax - p1.x, ref u1, ref u2)) {
			float dy = p2.y - p1.y;
			if(clip_test( -dy, p1.y - bounds.yMin, ref u1, ref u2) && clip_test( dy, bounds.yMax - p1.y, ref u1, ref u2)) {
				// p2 is moved first because its new position is computed from the unclipped p1.
				if(u2 < 1) {
					p2.x = p1.x + u2 * dx;
					p2.y = p1.y + u2 * dy;
				}
				if(u1 > 0) {
					p1.x += u1 * dx;
					p1.y += u1 * dy;
				}
				return true;
			}
		}
		return false;
	}

	public static void BeginGroup(Rect position) {
		clippingEnabled = true;
		// Bounds start at 0,0 because GUI.BeginGroup makes later coordinates relative to the
		// group. Only one set of bounds is kept, so a nested call replaces the outer one.
		clippingBounds = new Rect(0, 0, position.width, position.height);
		GUI.BeginGroup(position);
	}

	public static void EndGroup() {
		GUI.EndGroup();
		clippingBounds = new Rect(0, 0, Screen.width, Screen.height);
		clippingEnabled = false;
	}

	public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color, float thickness = 1) {
		if(clippingEnabled && !segment_rect_intersection(clippingBounds, ref pointA, ref pointB)) {
			return;
		}

		InitMaterial();

		if(thickness == 1f) {
			material.SetPass(0);
			GL.Begin(GL.LINES);			
			GL.Color(color);
			GL.Vertex3(pointA.x, pointA.y, 0);
			GL.Vertex3(pointB.x, pointB.y, 0);
			GL.End();
		} else {
			// Offsets a quad perpendicular to the line by thickness on each side, so the band is
			// twice thickness wide. For (0,0) to (10,0) with thickness 2, the corners are (0,-2),
			// (0,2), (10,-2) and (10,2), emitted in the order 1-3-4-2 to trace the outline.
			float angle = Mathf.Atan2(pointB.y - pointA.y, pointB.x - pointA.x);
			float halfPi = 1.57079637f;
			Vector2 vector1 = new Vector2(pointA.x + (Mathf.Cos(angle - halfPi) * thickness), pointA.y + (Mathf.Sin(angle - halfPi) * thickness));
			Vector2 vector2 = new Vector2(pointA.x + (Mathf.Cos(angle + halfPi) * thickness), pointA.y + (Mathf.Sin(angle + halfPi) * thickness));
			Vector2 vector3 = new Vector2(pointB.x + (Mathf.Cos(angle - halfPi) * thickness), pointB.y + (Mathf.Sin(angle - halfPi) * thickness));
			Vector2 vector4 = new Vector2(pointB.x + (Mathf.Cos(angle + halfPi) * thickness), pointB.y + (Mathf.Sin(angle + halfPi) * thickness));
			material.SetPass(0);
			GL.Begin(GL.QUADS);
			GL.Color(color);
			GL.Vertex3(vector1.x, vector1.y, 0);
			GL.Vertex3(vector3.x, vector3.y, 0);
			GL.Vertex3(vector4.x, vector4.y, 0);
			GL.Vertex3(vector2.x, vector2.y, 0);
			GL.End();
			GL.Begin(GL.LINES);
			GL.Color(color);
			GL.Vertex3(pointA.x, pointA.y, 0);
			GL.Vertex3(pointB.x, pointB.y, 0);
			GL.End();
		}
	}

	public static void DrawPixel(Vector2 center, Color color, float thickness = 1) {
		
		InitMaterial();
		
		// Gives a square of side thickness centred on the point.
		float colorOffset = thickness / 2f;

		material.SetPass(0);
		GL.Begin(GL.QUADS);			
		GL.Color(color);
		GL.Vertex3(center.x - colorOffset, center.y - colorOffset, 0);
		GL.Vertex3(center.x + colorOffset, center.y - colorOffset, 0);
		GL.Vertex3(center.x + colorOffset, center.y + colorOffset, 0);
		GL.Vertex3(center.x - colorOffset, center.y + colorOffset, 0);
		GL.End();
	}

	public static void DrawRect(Rect position, Color color) {
		InitMaterial();

		material.SetPass(0);
		GL.Begin(GL.QUADS);			
		GL.Color(color);
		GL.Vertex3(position.x, position.y, 0);
		GL.Vertex3(position.x + position.width, position.y, 0);
		GL.Vertex3(position.x + position.width, position.y + position.height, 0);
		GL.Vertex3(position.x, position.y + position.height, 0);
		GL.End();
	}

	private static void InitMaterial() {
		// The Unity null test also rebuilds a material that was destroyed. The inline shader
		// blends by source alpha with depth writes and culling off, and the hide flags keep the
		// material and its shader hidden and unsaved.
		if(!material) {
			material = new Material( "Shader \"Lines/Colored Blended\" {" +
			                        "SubShader { Pass {" +
			                        "   BindChannels { Bind \"Color\",color }" +
			                        "   Blend SrcAlpha OneMinusSrcAlpha" +
			                        "   ZWrite Off Cull Off Fog { Mode Off }" +
			                        "} } }");
			material.hideFlags = HideFlags.HideAndDontSave;
			material.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}
}
