// Unity engine stand-in: Material (values kept per property name, defaults from the shader source), Shader, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> named = new Dictionary<string, Shader>();
		internal readonly Dictionary<string, object> defaults = new Dictionary<string, object>();

		Shader() { }
		Shader(string name) { this.name = name; }

		// no shaders are loaded here: any name gives that shader (one per name)
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			if (!named.TryGetValue(name, out s) || !s) named[name] = s = new Shader(name);
			return s;
		}

		static readonly Regex nameRx = new Regex("Shader\\s*\"([^\"]+)\"");
		static readonly Regex propRx = new Regex("(\\w+)\\s*\\(\\s*\"[^\"]*\"\\s*,\\s*(Color|Float|Vector|Range\\s*\\([^)]*\\))\\s*\\)\\s*=\\s*(\\([^)]*\\)|-?[0-9.]+)");

		// a shader from ShaderLab source, as new Material(source) takes it: name and property defaults
		internal static Shader FromSource(string source)
		{
			Match m = nameRx.Match(source ?? "");
			Shader s = new Shader(m.Success ? m.Groups[1].Value : "");
			foreach (Match p in propRx.Matches(source ?? ""))
			{
				string value = p.Groups[3].Value;
				if (value.StartsWith("("))
				{
					string[] parts = value.Trim('(', ')').Split(',');
					float[] f = new float[4];
					for (int i = 0; i < 4 && i < parts.Length; i++) float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f[i]);
					if (p.Groups[2].Value == "Color") s.defaults[p.Groups[1].Value] = new Color(f[0], f[1], f[2], f[3]);
					else s.defaults[p.Groups[1].Value] = new Vector4(f[0], f[1], f[2], f[3]);
				}
				else
				{
					float f;
					float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
					s.defaults[p.Groups[1].Value] = f;
				}
			}
			return s;
		}

		internal static void Reset() { named.Clear(); }
	}

	public class Material : Object
	{
		Shader shaderValue;
		// property name -> value; replaced (never changed in place) on each set, so a memberwise copy made by
		// Instantiate keeps its own values
		Dictionary<string, object> props = new Dictionary<string, object>();

		public Material(string contents) : this(Shader.FromSource(contents)) { }
		public Material(Shader shader) { shaderValue = shader; }
		public Material(Material source)
		{
			if (source == null) throw new ArgumentNullException("source");
			shaderValue = source.shaderValue;
			props = source.props;
			name = source.name;
		}

		public Shader shader { get { return shaderValue; } set { shaderValue = value; } }

		void Set(string key, object value)
		{
			Dictionary<string, object> copy = new Dictionary<string, object>(props);
			copy[key] = value;
			props = copy;
		}
		bool TryGet<T>(string key, out T value)
		{
			object o;
			if ((props.TryGetValue(key, out o) || (shaderValue != null && shaderValue.defaults.TryGetValue(key, out o))) && o is T)
			{
				value = (T)o;
				return true;
			}
			value = default(T);
			return false;
		}

		public void SetColor(string propertyName, Color color) { Set(propertyName, color); }
		public Color GetColor(string propertyName)
		{
			Color c;
			if (TryGet(propertyName, out c)) return c;
			Vector4 v;
			if (TryGet(propertyName, out v)) return v;
			return propertyName == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
		}
		public void SetFloat(string propertyName, float value) { Set(propertyName, value); }
		public float GetFloat(string propertyName)
		{
			float f;
			return TryGet(propertyName, out f) ? f : 0f;
		}
		public void SetTexture(string propertyName, Texture texture) { Set(propertyName, texture); }
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return TryGet(propertyName, out t) ? t : null;
		}
		// offset and scale of a texture: kept as "<name>_ST" = (scale.x, scale.y, offset.x, offset.y), like the shaders see them
		Vector4 ST(string propertyName)
		{
			Vector4 v;
			return TryGet(propertyName + "_ST", out v) ? v : new Vector4(1f, 1f, 0f, 0f);
		}
		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			Vector4 st = ST(propertyName);
			Set(propertyName + "_ST", new Vector4(st.x, st.y, offset.x, offset.y));
		}
		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			Vector4 st = ST(propertyName);
			Set(propertyName + "_ST", new Vector4(scale.x, scale.y, st.z, st.w));
		}
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }


		// nothing is drawn; the pass exists
		public bool SetPass(int pass) { return pass >= 0; }
	}
}
