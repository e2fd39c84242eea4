// The start: does the engine's part for the game's scenes and reads the player's commands from standard input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
	// dotnet run --project play [PREFS_FILE]   (default game.prefs in the current folder, "-" for none)
	static void Main(string[] args)
	{
		string prefs = args.Length > 0 ? args[0] : "game.prefs";
		Host.Start(prefs == "-" ? null : prefs);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "") continue;
			Console.WriteLine("> " + line.Trim());
			string reply = Host.Run(line);
			if (reply != "") Console.WriteLine(reply);
			PlayerPrefs.Save();
			if (EngineHost.QuitRequested) break;
		}
		// The prefs were saved after the last command; a quit the game did not ask for still tells its scripts.
		if (!EngineHost.QuitRequested) EngineHost.Quit();
	}
}

/// <summary>
/// The command interpreter play/ and tests share. Start(prefsFile, scene) registers the scenes, loads the prefs file
/// (if any) and the first scene; Run(line) runs one command (the command table in README.md) and returns its answer
/// ("" for none). Debug.Log lines and scene changes are printed as frames run.
/// TYPE in send/contact may be written TYPE@OBJECTNAME to pick one of several.
/// </summary>
public static class Host
{
	static string scene = "";

	public static void Start(string prefsFile = null, string firstScene = "Loader")
	{
		scene = "";
		Scenes.RegisterAll();
		if (prefsFile != null) PlayerPrefs.Load(prefsFile);
		EngineHost.LoadScene(firstScene);
		SceneNote();
	}

	public static string Run(string line)
	{
		string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#")) return "";
		try
		{
			switch (a[0])
			{
				case "wait": Frames((int)Math.Round(Num(a, 1, 0) * 60)); return "";
				case "tap": return Swipe(Point(a, 1), Point(a, 1), 0);
				case "swipe": if (a.Length < 5) return "usage: swipe X1 Y1 X2 Y2"; return Swipe(Point(a, 1), Point(a, 3), 8);
				case "key": if (a.Length < 2) return "usage: key NAME"; EngineHost.PressKey(a[1]); Frames(1); return "";
				case "send": return a.Length < 3 ? "usage: send TYPE METHOD [ARG]" : Send(a[1], a[2], a.Length > 3 ? Rest(line, 3) : null);
				case "contact": return a.Length < 3 ? "usage: contact TYPE TAG [NAME] [trigger|collision|exit]" : Contact(a);
				case "pause": EngineHost.Pause(true); return "";
				case "resume": EngineHost.Pause(false); return "";
				case "show": return Show();
				case "prefs": return Prefs(a.Length > 1 ? a[1] : null);
				default: return "unknown command: " + a[0] + " (wait, tap, swipe, key, send, contact, pause, resume, show, prefs)";
			}
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException)
		{
			return "bad command: " + e.Message;
		}
	}

	// ---- frames and input ----

	static void Frames(int n)
	{
		for (int i = 0; i < n && !EngineHost.QuitRequested; i++)
		{
			EngineHost.Frame();
			SceneNote();
		}
	}

	static void SceneNote()
	{
		if (EngineHost.ActiveScene == scene) return;
		scene = EngineHost.ActiveScene;
		Console.WriteLine("-- scene " + scene + " (t=" + (Time.frameCount / 60f).ToString("0.00", CultureInfo.InvariantCulture) + " s)");
	}

	// Press at p1 for a frame, move to p2 over `steps` held frames, release at p2 on the next frame.
	static string Swipe(Vector3 p1, Vector3 p2, int steps)
	{
		EngineHost.SetMouse(true, p1);
		Frames(1);
		for (int i = 1; i <= steps; i++)
		{
			EngineHost.SetMouse(true, Vector3.Lerp(p1, p2, (float)i / steps));
			Frames(1);
		}
		EngineHost.SetMouse(false, p2);
		Frames(1);
		return "";
	}

	static Vector3 Point(string[] a, int i)
	{
		return a.Length > i + 1 ? new Vector3(Num(a, i, 0), Num(a, i + 1, 0), 0) : new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
	}

	static float Num(string[] a, int i, float def)
	{
		return a.Length > i ? float.Parse(a[i], CultureInfo.InvariantCulture) : def;
	}

	static string Rest(string line, int words)
	{
		string s = line.Trim();
		for (int i = 0; i < words; i++) s = s.Substring(s.IndexOfAny(new[] { ' ', '\t' })).TrimStart();
		return s;
	}

	// ---- send, contact: run inside a frame, as a button click or a physics report would ----

	static string Send(string typeName, string method, string arg)
	{
		// GameObject@NAME SetActive true|false: a button that shows or hides a panel.
		if (typeName.StartsWith("GameObject@"))
		{
			Component t = Find("Transform@" + typeName.Substring(11), out string no);
			if (t == null) return no;
			InFrame(() => t.gameObject.SetActive(arg == "1" || arg == "true"));
			return "";
		}
		Component c = Find(typeName, out string why);
		if (c == null) return why;
		MethodInfo m = null;
		for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
		{
			var all = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == method);
			m = all.FirstOrDefault(x => x.GetParameters().Length == (arg == null ? 0 : 1)) ?? all.FirstOrDefault(x => x.GetParameters().Length <= 1);
		}
		if (m == null) return c.GetType().Name + " has no method " + method + " with 0 or 1 argument";
		object[] args = new object[m.GetParameters().Length];
		if (args.Length == 1)
		{
			if (arg == null) return method + " needs an argument (" + m.GetParameters()[0].ParameterType.Name + ")";
			args[0] = Parse(arg, m.GetParameters()[0].ParameterType);
		}
		string reply = "";
		InFrame(() =>
		{
			object r = Call(c, m, args);
			if (m.ReturnType != typeof(void) && !(r is IEnumerator)) reply = "= " + r;
		});
		return reply;
	}

	static object Parse(string s, Type t)
	{
		if (t == typeof(string)) return s;
		if (t == typeof(bool)) return s == "1" || bool.Parse(s);
		if (t.IsEnum) return Enum.Parse(t, s, true);
		return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	static string Contact(string[] a)
	{
		List<string> rest = a.Skip(3).ToList();
		string mode = "trigger";
		if (rest.Count > 0 && new[] { "trigger", "collision", "exit" }.Contains(rest.Last()))
		{
			mode = rest.Last();
			rest.RemoveAt(rest.Count - 1);
		}
		Component target = Find(a[1], out string why);
		if (target == null) return why;
		string reply = "";
		string name = rest.Count > 0 ? string.Join(" ", rest) : a[2];
		InFrame(() =>
		{
			// The active object of that name and tag touches, such as a fired ball; else a new one under a holder, as a
			// level's pieces sit.
			Collider2D col = UnityEngine.Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.name == name && c.CompareTag(a[2]) && c.gameObject != target.gameObject);
			GameObject holder = null;
			if (col == null)
			{
				holder = new GameObject("Contact");
				GameObject other = new GameObject(name) { tag = a[2] };
				other.transform.SetParent(holder.transform);
				other.transform.position = target.transform.position;
				col = other.AddComponent<BoxCollider2D>();
				col.isTrigger = mode != "collision";
			}
			Collision2D hit = new Collision2D(col, target.GetComponent<Collider2D>());
			var sent = new List<string>();
			foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
			{
				if (mode != "collision" && Deliver(mb, mode == "exit" ? "OnTriggerExit2D" : "OnTriggerEnter2D", typeof(Collider2D), col)) sent.Add(mb.GetType().Name);
				if (mode != "trigger" && Deliver(mb, mode == "exit" ? "OnCollisionExit2D" : "OnCollisionEnter2D", typeof(Collision2D), hit)) sent.Add(mb.GetType().Name);
			}
			if (holder != null) UnityEngine.Object.Destroy(holder);
			if (sent.Count == 0) reply = "no script on " + target.name + " takes the " + mode + " contact";
		});
		return reply;
	}

	static bool Deliver(MonoBehaviour mb, string message, Type param, object arg)
	{
		for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { param }, null);
			if (m == null) continue;
			Call(mb, m, new[] { arg });
			return true;
		}
		return false;
	}

	// The active component of TYPE (or TYPE@OBJECTNAME).
	static Component Find(string spec, out string why)
	{
		string[] p = spec.Split('@');
		Type type = new[] { typeof(IntroController).Assembly, typeof(GameObject).Assembly }
			.SelectMany(x => x.GetTypes()).FirstOrDefault(x => x.Name == p[0] && typeof(Component).IsAssignableFrom(x));
		why = null;
		if (type == null) { why = "no component type " + p[0]; return null; }
		Component c = UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().FirstOrDefault(x => p.Length == 1 || x.name == p[1])
			?? UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root).Distinct().SelectMany(Tree)
				.Select(t => t.GetComponent(type)).FirstOrDefault(x => x != null && (p.Length == 1 || x.name == p[1]));
		if (c == null) why = "no active " + spec;
		return c;
	}

	// A button's onClick reaches scripts on hidden objects too: every object under the active roots.
	static IEnumerable<Transform> Tree(Transform t)
	{
		yield return t;
		for (int i = 0; i < t.childCount; i++)
			foreach (Transform k in Tree(t.GetChild(i))) yield return k;
	}

	static object Call(Component c, MethodInfo m, object[] args)
	{
		try
		{
			object r = m.Invoke(c, args);
			if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
			return r;
		}
		catch (TargetInvocationException e)
		{
			string s = e.InnerException.GetType().Name + ": " + e.InnerException.Message + " (in " + c.GetType().Name + "." + m.Name + ")\n" + e.InnerException.StackTrace;
			EngineHost.Errors.Add(s);
			Console.WriteLine(s);
			return null;
		}
	}

	// Runs the action from a script's Update, so loads and destroys it asks for happen at the frame's end as in Unity.
	static void InFrame(Action action)
	{
		if (HostDriver.Instance == null)
		{
			GameObject go = new GameObject("Host");
			UnityEngine.Object.DontDestroyOnLoad(go);
			HostDriver.Instance = go.AddComponent<HostDriver>();
		}
		HostDriver.Instance.next = action;
		Frames(1);
	}

	// ---- show, prefs ----

	static string Show()
	{
		var sb = new StringBuilder("scene " + EngineHost.ActiveScene + (AudioListener.pause ? " (audio paused)" : ""));
		foreach (TMP_Text g in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
		{
			string text = g.text;
			if (!g.enabled || string.IsNullOrEmpty(text)) continue;
			sb.Append("\n  ").Append(g.name).Append(": ").Append(text.Replace("\n", "\\n"));
			if (g.canvasRenderer.GetAlpha() == 0 || g.color.a == 0) sb.Append("   (faded out)");
		}
		return sb.ToString();
	}

	static string Prefs(string key)
	{
		var all = EngineHost.Prefs;
		if (key != null) return key + " = " + (all.TryGetValue(key, out object v) ? Str(v) : "(not set)");
		return all.Count == 0 ? "(no prefs)" : string.Join("\n", all.Select(kv => kv.Key + " = " + Str(kv.Value)));
	}

	static string Str(object v)
	{
		return v is float f ? f.ToString("R", CultureInfo.InvariantCulture) : v is string s ? "\"" + s + "\"" : v.ToString();
	}
}

// Runs the host's pending call inside a frame (from Update).
class HostDriver : MonoBehaviour
{
	public static HostDriver Instance;
	public Action next;

	void Update()
	{
		Action a = next;
		next = null;
		a?.Invoke();
	}
}
