// Stands in for UnityEngine's assets (Resources, PlayerPrefs, textures, sprites, materials...) and its 3D components (the audio prints what starts playing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
	public enum FilterMode { Bilinear }

	public class Texture : Object
	{
		internal int w = 8, h = 8;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { w = width; h = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
		/// <summary>
		/// Nothing is read here, so the texture keeps its pixels; Unity instead copies that
		/// rectangle of the screen into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		Color[] pixels;
		public Color[] GetPixels() { return (Color[])(pixels ?? new Color[w * h]).Clone(); }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		public bool Resize(int width, int height) { w = width; h = height; pixels = null; return true; }
		/// A PNG of the texture's size, RGBA, 8 bits: its pixels (blank unless set, since nothing is rendered here), top row first.
		public byte[] EncodeToPNG()
		{
			Color[] px = GetPixels();
			var data = new MemoryStream();
			using (var z = new System.IO.Compression.ZLibStream(data, System.IO.Compression.CompressionLevel.Optimal, true))
				for (int y = h - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < w; x++) { Color32 c = px[y * w + x]; z.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4); }
				}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk(png, "IHDR", Be(w).Concat(Be(h)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
			Chunk(png, "IDAT", data.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// Length, type, data, then the CRC-32 of type and data, big-endian.
		static void Chunk(Stream s, string type, byte[] data)
		{
			var body = new MemoryStream();
			body.Write(System.Text.Encoding.ASCII.GetBytes(type), 0, 4);
			body.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body.ToArray())
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			s.Write(Be(data.Length), 0, 4);
			body.WriteTo(s);
			s.Write(Be((int)~crc), 0, 4);
		}

		static byte[] Be(int n) { return new[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n }; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		/// <summary>
		/// The rect and pivot are ignored, whereas Unity cuts the sprite from that part of the
		/// texture and places its pivot there.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture == null ? "" : texture.name }; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Font : Object { }
	public class AudioClip : Object { }
	public class RuntimeAnimatorController : Object { }

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		/// Text files come from the Resources folder beside the program; other assets are blank placeholders named after
		/// the path (the folder tells the kind when no type is asked); prefabs are blank GameObjects that Instantiate copies.
		public static Object Load(string path)
		{
			if (FindFile(path) != null) return Load(path, typeof(TextAsset));
			string folder = path.Split('/')[0];
			Type t = folder == "Controllers" ? typeof(RuntimeAnimatorController) : folder == "Fonts" ? typeof(Font)
				: folder == "Materials" ? typeof(Material) : folder == "Images" ? typeof(Sprite) : typeof(GameObject);
			return Load(path, t);
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>
		/// For every type but TextAsset, a path with no asset still gives a new blank object and
		/// never null, whereas Unity returns null when nothing is found at the path.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object o;
			if (cache.TryGetValue(key, out o) && o != null) return o;
			if (type == typeof(TextAsset))
			{
				string file = FindFile(path);
				if (file == null) return null;
				o = new TextAsset { text = File.ReadAllText(file) };
			}
			else if (type == typeof(GameObject))
			{
				o = new GameObject(path.Substring(path.LastIndexOf('/') + 1), true);
				SceneManagement.SceneObjects.Make(path, (GameObject)o);
			}
			else o = (Object)Activator.CreateInstance(type, true);
			o.name = path.Substring(path.LastIndexOf('/') + 1);
			cache[key] = o;
			return o;
		}

		internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static string FindFile(string path)
		{
			string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path) && !f.EndsWith(".meta")) return f;
			return null;
		}

		internal static void Clear() { cache.Clear(); }
	}

	/// Kept in a JSON file in the folder that GAME_DATA_DIR names (default: ~/.game-data).
	public static class PlayerPrefs
	{
		static JObject values;
		static readonly object sync = new object();

		internal static string FilePath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				return Path.Combine(dir, "playerprefs.json");
			}
		}

		static JObject Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
				return values;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			lock (sync) { JToken t = Values[key]; return t != null && t.Type == JTokenType.Integer ? (int)t : defaultValue; }
		}
		public static void SetInt(string key, int value) { lock (sync) Values[key] = value; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			lock (sync) { JToken t = Values[key]; return t != null && t.Type == JTokenType.String ? (string)t : defaultValue; }
		}
		public static void SetString(string key, string value) { lock (sync) Values[key] = value; }
		public static void Save()
		{
			lock (sync)
			{
				if (values == null) return;
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				File.WriteAllText(FilePath, values.ToString());
			}
		}
		internal static void Clear() { lock (sync) values = new JObject(); }
	}

	public class Renderer : Component
	{
		Material[] mats;
		public Material material
		{
			get { return materials[0]; }
			set { materials = new[] { value }; }
		}
		/// <summary>
		/// This stub gives the same object as material. In Unity, reading material gives the
		/// renderer its own copy, while sharedMaterial keeps the shared asset.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials
		{
			get { return mats ?? (mats = new[] { new Material { name = name } }); }
			set { mats = value; }
		}
	}

	public class Collider : Component { }

	public class Camera : Behaviour
	{
		public float aspect = 16f / 9f, fieldOfView = 60f, orthographicSize = 5f;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera")) return go.GetComponent<Camera>();
				return null;
			}
		}
		/// <summary>
		/// The camera's position, rotation and projection are ignored: the ray starts at the screen
		/// point itself and points along +z. Unity instead casts the ray through the camera.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 pos) { return new Ray(pos, new Vector3(0, 0, 1)); }
	}

	public class Light : Behaviour { public float intensity = 1f; }
	public class Animator : Behaviour { public RuntimeAnimatorController runtimeAnimatorController; }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute;
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		/// Nothing is heard: the player prints one line, "[Audio] " and the clip's name (else the object's), for what starts playing.
		public void Play() { isPlaying = true; Player.Print("[Audio] " + (clip != null ? clip.name : name)); }
		public void Stop() { isPlaying = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Player.Print("[Audio] " + clip.name); }
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Both bodies are empty, so no particles are emitted or stopped, unlike Unity's particle
		/// system.
		/// </summary>
		public void Play() { }
		public void Stop() { }
	}

	public class TextMesh : Component { public string text = ""; }
}
