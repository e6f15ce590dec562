// Stand-in for Unity's small UnityEngine types (vectors, time, random, input, resources, player
// prefs, audio, camera), written from the game's calls. No sound, no screen: a sound, a vibration
// and Debug.Log are written to standard error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y); }
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public static class Mathf {
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
	}

	public static class Random {
		static System.Random rnd = new System.Random();

		/// <summary>The upper bound is excluded.</summary>
		public static int Range(int min, int max) { return rnd.Next(min, max); }

		public static float Range(float min, float max) { return min + (float)rnd.NextDouble() * (max - min); }
	}

	public static class Time {
		/// <summary>A fixed frame of 0.02 s.</summary>
		public static float deltaTime { get { return 0.02f; } }
	}

	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute {
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) {
			Debug.Log("PlayOneShot " + (clip ? clip.name : "null") + " " + volumeScale);
		}
	}

	public static class Handheld {
		public static void Vibrate() { Debug.Log("Vibrate"); }
	}

	public class Renderer : Component {
		public bool enabled = true;
	}

	public class Camera : Behaviour {
		/// <summary>The first active camera whose object is tagged MainCamera.</summary>
		public static Camera main {
			get { return Host.all.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.tag == "MainCamera"); }
		}
	}

	public class Mesh : Object {
		private Vector2[] uvs = new Vector2[4];

		/// <summary>As Unity's: a read gives a copy, so a change counts only when set back.</summary>
		public Vector2[] uv {
			get { return (Vector2[])uvs.Clone(); }
			set { uvs = (Vector2[])value.Clone(); }
		}
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh = new Mesh();
		private Mesh own;

		/// <summary>This object's own copy of the shared mesh, made on first read.</summary>
		public Mesh mesh {
			get {
				if (own == null) { own = new Mesh { uv = sharedMesh.uv }; }
				return own;
			}
		}
	}

	public enum SystemLanguage { English, Korean }

	public static class Application {
		public static SystemLanguage systemLanguage {
			get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ko" ? SystemLanguage.Korean : SystemLanguage.English; }
		}

		public static void Quit() {
			Debug.Log("Application.Quit");
			Host.quit = true;
		}
	}

	public enum KeyCode { Space, LeftArrow, RightArrow }

	public static class Input {
		public static bool GetKey(KeyCode key) { return Host.held.Contains(key); }

		/// <summary>True in the frame after the host pressed the key.</summary>
		public static bool GetKeyDown(KeyCode key) { return Host.down.Contains(key); }
	}

	public class TextAsset : Object {
		public string text;
	}

	/// <summary>
	/// Loads from the folder Resources beside the program: a TextAsset from path.txt, a tk2d
	/// animation library from the same kind of file, a blank inactive GameObject where a
	/// placeholder path.prefab exists; null when nothing is there.
	/// </summary>
	public static class Resources {
		static Dictionary<string, tk2dSpriteAnimation> libraries = new Dictionary<string, tk2dSpriteAnimation>();

		static string PathOf(string path, string ext) {
			return Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
		}

		public static Object Load(string path) {
			if (File.Exists(PathOf(path, ".txt"))) {
				return new TextAsset { name = path, text = File.ReadAllText(PathOf(path, ".txt")) };
			}
			if (File.Exists(PathOf(path, ".prefab"))) {
				GameObject go = new GameObject(path);
				go.SetActive(false);
				return go;
			}
			return null;
		}

		public static Object Load(string path, Type systemTypeInstance) {
			if (systemTypeInstance != typeof(tk2dSpriteAnimation)) { return Load(path); }
			tk2dSpriteAnimation lib;
			if (!libraries.TryGetValue(path, out lib) && File.Exists(PathOf(path, ".txt"))) {
				lib = tk2dSpriteAnimation.Parse(path, File.ReadAllText(PathOf(path, ".txt")));
				libraries[path] = lib;
			}
			return lib;
		}
	}

	/// <summary>Kept as JSON in a file beside the program, so values last from one run to the next.</summary>
	public static class PlayerPrefs {
		static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");

		static Dictionary<string, string> Read() {
			return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
		}

		public static string GetString(string key) {
			string value;
			return Read().TryGetValue(key, out value) ? value : "";
		}

		public static void SetString(string key, string value) {
			Dictionary<string, string> prefs = Read();
			prefs[key] = value;
			File.WriteAllText(file, JsonSerializer.Serialize(prefs));
		}

		public static void DeleteAll() {
			File.Delete(file);
		}
	}
}
