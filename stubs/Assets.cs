// Stand-in for Unity's assets and renderers: Resources, PlayerPrefs (kept in a file), Texture2D, Sprite,
// Material, SpriteRenderer, and audio (AudioClip data, AudioSource time that runs while playing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, Object> assets_ = new Dictionary<string, Object>();

		/// <summary>The host's call: registers an asset (a template) under its path.</summary>
		public static void Register(string path, Object asset) { assets_[path] = asset; }
		public static Object Load(string path) { return assets_.TryGetValue(path, out Object o) ? o : null; }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Prefs are kept in a playerprefs.txt file under persistentDataPath, and each SetFloat
		/// rewrites that file at once. Unity instead keeps them in the platform's own store (the
		/// registry on Windows) and writes them on PlayerPrefs.Save or on quit. Only floats are
		/// kept here.
		/// </summary>
		static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, float> Read()
		{
			Dictionary<string, float> values = new Dictionary<string, float>();
			if (System.IO.File.Exists(File))
				foreach (string line in System.IO.File.ReadAllLines(File))
				{
					int eq = line.LastIndexOf('=');
					if (eq > 0)
						values[line.Substring(0, eq)] = float.Parse(line.Substring(eq + 1), CultureInfo.InvariantCulture);
				}
			return values;
		}

		public static float GetFloat(string key, float defaultValue) { return Read().TryGetValue(key, out float v) ? v : defaultValue; }
		public static void SetFloat(string key, float value)
		{
			Dictionary<string, float> values = Read();
			values[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach (var pair in values)
				lines.Add(pair.Key + "=" + pair.Value.ToString("R", CultureInfo.InvariantCulture));
			System.IO.File.WriteAllLines(File, lines);
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		/// <summary>pivot is normalised (0..1) as in Unity's Sprite.Create; the pivot property is in pixels.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100.0f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f);
				Vector3 center = new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0);
				return new Bounds(center, size);
			}
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Material() { }
		/// <summary>
		/// Only the color and name are copied, whereas Unity's copy constructor also copies the
		/// shader and every other property of the source material.
		/// </summary>
		public Material(Material source) { if ((object)source != null) { color = source.color; name = source.name; } }
	}

	public class Renderer : Component
	{
		public int sortingOrder;
		public Material sharedMaterial;
		[NonSerialized] Material material_;

		/// <summary>The renderer's own copy of its shared material, made at first use, as in Unity.</summary>
		public Material material { get { return material_ ?? (material_ = new Material(sharedMaterial)); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class AudioClip : Object
	{
		float[] data_ = new float[0];
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data_ = new float[lengthSamples * channels] };
		}

		public bool GetData(float[] data, int offsetSamples)
		{
			Array.Copy(data_, offsetSamples * channels, data, 0, Math.Min(data.Length, data_.Length - offsetSamples * channels));
			return true;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			Array.Copy(data, 0, data_, offsetSamples * channels, Math.Min(data.Length, data_.Length - offsetSamples * channels));
			return true;
		}
	}

	public class AudioSource : Behaviour
	{
		static List<AudioSource> sources_ = new List<AudioSource>();
		static AudioSource() { Engine.OnStep += (scaled, unscaled) => { foreach (AudioSource s in sources_.ToArray()) s.Advance(unscaled); }; Engine.OnReset += () => sources_.Clear(); }

		[SerializeField] AudioClip clip_;
		/// <summary>Assigning another clip stops the one it replaces, as in Unity.</summary>
		public AudioClip clip { get { return clip_; } set { if (value != clip_) Stop(); clip_ = value; } }
		public bool loop;
		public float volume = 1.0f;
		public float time;
		[NonSerialized] float delay_;
		[NonSerialized] bool playing_;
		[NonSerialized] bool paused_;

		public bool isPlaying { get { return playing_ && delay_ <= 0; } }

		/// <summary>
		/// Calling Play on a source that is already playing keeps its current time here, whereas
		/// Unity restarts the clip.
		/// </summary>
		public void Play() { PlayDelayed(0); }
		public void PlayDelayed(float delay)
		{
			if (!playing_)
				sources_.Add(this);
			playing_ = true;
			paused_ = false;
			delay_ = delay;
		}
		public void Pause()
		{
			paused_ |= playing_;
			playing_ = false;
			sources_.Remove(this);
		}
		/// <summary>Resumes a paused source where it stopped; a source that is not paused stays as it is.</summary>
		public void UnPause()
		{
			if (paused_)
				PlayDelayed(delay_);
		}
		public void Stop()
		{
			Pause();
			paused_ = false;
			time = 0;
		}

		void Advance(float dt)
		{
			if (destroyed_ || clip == null)
			{
				Stop();
				return;
			}
			if (delay_ > 0)
			{
				delay_ -= dt;
				return;
			}
			time += dt;
			if (time >= clip.length)
			{
				if (loop && clip.length > 0)
					time %= clip.length;
				else
					Stop();
			}
		}
	}
}
