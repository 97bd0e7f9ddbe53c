// Unity engine stand-in: LensFlare, GL and Gizmos (no output), StaticBatchingUtility, and the reset of the render/audio static state, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class LensFlare : Behaviour
	{
	}

	// immediate-mode drawing: nothing is drawn; the calls are checked for balance as Unity does
	public static class GL
	{
		public const int QUADS = 7, LINES = 1;
		static int mode = -1;
		static int matrixDepth;

		public static void Begin(int mode) { GL.mode = mode; }
		public static void End()
		{
			if (mode < 0) Debug.LogError("GL.End requires a GL.Begin");
			mode = -1;
		}
		public static void Vertex3(float x, float y, float z) { }
		public static void Color(Color c) { }
		public static void TexCoord(Vector3 v) { }
		public static void PushMatrix() { matrixDepth++; }
		public static void PopMatrix()
		{
			if (matrixDepth == 0) { Debug.LogError("GL.PopMatrix: matrix stack underflow"); return; }
			matrixDepth--;
		}
		public static void LoadOrtho() { }
		public static void LoadIdentity() { }
		internal static void Reset() { mode = -1; matrixDepth = 0; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = UnityEngine.Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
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
