// Stand-in for the Unity parts that the game uses (sprites, tiles, sound, particles, UI): not Unity,
// only the members that this project calls. Nothing is drawn or heard; each part keeps what it
// would show or play, for the start's screen and the tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object { }

	public class AudioClip : Object { }

	public class HideInInspector : Attribute { }

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public bool flipX, flipY;
		public Vector2 size;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public bool isPlaying { get; private set; }
		public AudioClip lastOneShot { get; private set; }

		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip oneShot, float volumeScale) => lastOneShot = oneShot;
	}

	// isPlaying is set by the scene where the particles play on awake.
	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		Dictionary<string, float> values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
	}
}

namespace UnityEngine.Tilemaps
{
	public class Tile : Object { }

	public class Tilemap : Component
	{
		Dictionary<Vector3Int, Tile> tiles = new Dictionary<Vector3Int, Tile>();

		public void SetTile(Vector3Int position, Tile tile) => tiles[position] = tile;
		public Tile GetTile(Vector3Int position) => tiles.TryGetValue(position, out var t) ? t : null;
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class Text : Behaviour
	{
		public string text;
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Slider : Behaviour
	{
		public float value;
	}
}
