// Stand-in for Unity's Time, Input, PlayerPrefs, Application, Debug, Camera and SceneManager, for
// Unity Analytics and for CnControls' input: not the real ones, only the members that this project
// calls. The screen is 1920 x 1080 pixels. PlayerPrefs live in the file that PLAYERPREFS_FILE names,
// else ~/.maze-prefs, written by Save and on quitting. The analytics service only records and prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime, time, timeScale = 1;
	}

	public static class Input
	{
		static HashSet<string> held = new HashSet<string>();
		internal static HashSet<string> down = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;

		public static bool GetButton(string buttonName) => held.Contains(buttonName);
		// True only in the frame of the press.
		public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
		public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;

		public static void SetButton(string buttonName, bool pressed)
		{
			if (!pressed) held.Remove(buttonName);
			else if (held.Add(buttonName)) down.Add(buttonName);
		}

		public static void SetAxis(string axisName, float value) => axes[axisName] = value;

		public static void ResetInputAxes()
		{
			held.Clear();
			down.Clear();
			axes.Clear();
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
			?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".maze-prefs");

		static Dictionary<string, string> Prefs => prefs ??= File.Exists(Path)
			? File.ReadAllLines(Path).Select(l => l.Split('=')).ToDictionary(kv => kv[0], kv => kv[1])
			: new Dictionary<string, string>();

		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static int GetInt(string key) => HasKey(key) ? int.Parse(Prefs[key], CultureInfo.InvariantCulture) : 0;
		public static float GetFloat(string key) => HasKey(key) ? float.Parse(Prefs[key], CultureInfo.InvariantCulture) : 0;
		public static void SetInt(string key, int value) => Prefs[key] = value.ToString(CultureInfo.InvariantCulture);
		public static void SetFloat(string key, float value) => Prefs[key] = value.ToString("R", CultureInfo.InvariantCulture);
		public static void DeleteAll() => Prefs.Clear();
		public static void Save() => File.WriteAllLines(Path, Prefs.Select(kv => kv.Key + "=" + kv.Value));

		// A program that quits keeps only what is in the file.
		internal static void Unload() => prefs = null;
	}

	public static class Application
	{
		public static event Action quitting;

		public static void Quit()
		{
			PlayerPrefs.Save();
			PlayerPrefs.Unload();
			quitting?.Invoke();
		}

		// Stands in for the browser.
		public static void OpenURL(string url) => Console.WriteLine("OPEN URL: " + url);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public float aspect => 1920f / 1080f;
		public static Camera main => Object.FindObjectOfType<Camera>();

		public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + new Vector3(
			(position.x / 1920 - 0.5f) * 2 * orthographicSize * aspect, (position.y / 1080 - 0.5f) * 2 * orthographicSize, position.z);
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();

		// Registers a scene and the code that builds it; its index is the order of registration.
		public static void AddScene(string sceneName, Action build) => scenes.Add(new KeyValuePair<string, Action>(sceneName, build));

		// Loaded at the start of the next frame.
		public static void LoadScene(string sceneName) => Engine.pendingScene = scenes.First(s => s.Key == sceneName).Value;
		public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = scenes[sceneBuildIndex].Value;
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class AnalyticsEvent
	{
		public static List<KeyValuePair<string, IDictionary<string, object>>> sent = new List<KeyValuePair<string, IDictionary<string, object>>>();

		static AnalyticsResult Send(string eventName, IDictionary<string, object> eventData)
		{
			sent.Add(new KeyValuePair<string, IDictionary<string, object>>(eventName, eventData));
			Console.WriteLine("ANALYTICS: " + eventName + " " + string.Join(", ", eventData));
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult LevelStart(int levelIndex, IDictionary<string, object> eventData) => Send("LevelStart", eventData);
		public static AnalyticsResult LevelQuit(int levelIndex, IDictionary<string, object> eventData) => Send("LevelQuit", eventData);
		public static AnalyticsResult LevelComplete(int levelIndex, IDictionary<string, object> eventData) => Send("LevelComplete", eventData);
		public static AnalyticsResult LevelFail(int levelIndex, IDictionary<string, object> eventData) => Send("LevelFail", eventData);
	}
}

namespace CnControls
{
	public static class CnInputManager
	{
		public static bool GetButton(string buttonName) => UnityEngine.Input.GetButton(buttonName);
	}
}
