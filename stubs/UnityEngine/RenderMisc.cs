// Unity engine stand-in: Light, LensFlare, GL and Gizmos (no output), StaticBatchingUtility, and the reset of the render/audio static state, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LightType { Spot, Directional, Point, Area }

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public int cullingMask { get; set; } = -1;
	}

	public class LensFlare : Behaviour
	{
		public float brightness { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
	}

	// immediate-mode drawing: nothing is drawn; the calls are checked for balance as Unity does
	public static class GL
	{
		public const int TRIANGLES = 4, TRIANGLE_STRIP = 5, QUADS = 7, LINES = 1, LINE_STRIP = 2;
		static int mode = -1;
		static int matrixDepth;

		public static void Begin(int mode) { GL.mode = mode; }
		public static void End()
		{
			if (mode < 0) Debug.LogError("GL.End requires a GL.Begin");
			mode = -1;
		}
		public static void Vertex3(float x, float y, float z) { }
		public static void Vertex(Vector3 v) { }
		public static void Color(Color c) { }
		public static void TexCoord(Vector3 v) { }
		public static void TexCoord2(float x, float y) { }
		public static void PushMatrix() { matrixDepth++; }
		public static void PopMatrix()
		{
			if (matrixDepth == 0) { Debug.LogError("GL.PopMatrix: matrix stack underflow"); return; }
			matrixDepth--;
		}
		public static void LoadOrtho() { }
		public static void LoadIdentity() { }
		public static void LoadPixelMatrix() { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		internal static void Reset() { mode = -1; matrixDepth = 0; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = UnityEngine.Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class StaticBatchingUtility
	{
		// marks the mesh renderers under the root as batched (meshes stay as they are)
		public static void Combine(GameObject staticBatchRoot)
		{
			if (staticBatchRoot == null) return;
			foreach (MeshRenderer r in staticBatchRoot.GetComponentsInChildren<MeshRenderer>())
				if (r.GetComponent<MeshFilter>() != null) r.isPartOfStaticBatch = true;
		}
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
		{
			foreach (GameObject go in gos)
				if (go != null)
				{
					MeshRenderer r = go.GetComponent<MeshRenderer>();
					if (r != null && go.GetComponent<MeshFilter>() != null) r.isPartOfStaticBatch = true;
				}
		}
	}

	public static partial class UnityHost
	{
		// the static state of the rendering, audio and physics stand-ins, back to a fresh engine (UnityHost.Reset calls it)
		internal static void ResetRender()
		{
			AudioSource.Reset();
			RenderTexture.Reset();
			Shader.Reset();
			GL.Reset();
		}
	}
}
