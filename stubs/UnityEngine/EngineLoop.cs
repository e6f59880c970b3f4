// Stand-in for the Unity engine (stand-in only, not Unity API): the player loop that the host and the tests drive.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Drives every scripted object in place of Unity's player loop. Scene builders run through
	/// Deferred, so Awake and OnEnable follow construction. Each Step advances time, then runs
	/// Start, the fixed steps, Update, due Invokes, LateUpdate and queued destroys, and then
	/// switches to a requested scene. Messages are found by reflection and cached per type, and an
	/// exception thrown by a script is logged so the loop goes on.
	/// </summary>
	public static class EngineLoop
	{
		public static float frameStep = 1f / 30f; // real seconds per frame
		public static string sceneName;
		public static int sceneIndex;
		public static bool quit;
		public static event Action<string> onOpenURL;
		public static Action<string> log = Console.WriteLine;

		class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public double due;
		}

		static readonly List<string> sceneNames = new List<string>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static string pendingScene;

		static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<Component> components = new List<Component>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static List<Component> collecting; // while a scene is built or a copy made: components whose Awake and OnEnable wait

		static readonly Dictionary<(string, int), Dictionary<Type, MethodInfo>> methods = new Dictionary<(string, int), Dictionary<Type, MethodInfo>>();
		static readonly object[] noArgs = new object[0];
		static readonly string[] loopMessages = { "Start", "FixedUpdate", "Update", "LateUpdate" };
		const int start = 0, fixedUpdate = 1, update = 2, lateUpdate = 3;
		static readonly Dictionary<Type, MethodInfo[]> loopMethodsByType = new Dictionary<Type, MethodInfo[]>();

		// scenes

		public static void RegisterScene(string name, Action build) {
			if (!builders.ContainsKey(name))
				sceneNames.Add(name);
			builders[name] = build;
		}

		public static void LoadFirstScene(string name) {
			pendingScene = null;
			SwitchScene(name, false);
		}

		internal static void RequestScene(string name) {
			if (name == null || !builders.ContainsKey(name)) {
				log("Error: Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			pendingScene = name;
		}

		static void SwitchScene(string name, bool sendLevelLoaded) {
			foreach (GameObject go in gameObjects.ToArray())
				if (go.inScene && go.transform.parent == null && !go.dontDestroyOnLoad)
					DestroyNow(go);
			sceneName = name;
			sceneIndex = sceneNames.IndexOf(name);
			Deferred(builders[name]);
			// objects the builder put under prefabs are no business of the loop
			gameObjects.RemoveAll(g => !g.inScene);
			components.RemoveAll(c => !c.gameObject.inScene);
			if (sendLevelLoaded)
				SendToAll("OnLevelWasLoaded", sceneIndex);
		}

		// Keeps a GameObject tree out of the scene, as a prefab asset: it gets no messages, is not found, survives scene
		// loads; Instantiate of it gives live copies. Call it before adding components (or inside a scene builder).
		public static GameObject MakePrefab(GameObject go) {
			go.transform.SetParent(null);
			go.prefab = true;
			var tree = new HashSet<Component>(go.ComponentsInTree());
			components.RemoveAll(c => tree.Contains(c));
			gameObjects.RemoveAll(g => tree.Contains(g.transform));
			return go;
		}

		// the live objects of the scene, active or not
		public static IEnumerable<GameObject> objects {
			get {
				var list = new List<GameObject>();
				foreach (GameObject go in gameObjects)
					if (go.inScene)
						list.Add(go);
				return list;
			}
		}

		internal static IEnumerable<Object> FindAll(Type type) {
			bool wantObjects = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in gameObjects.ToArray()) {
				if (!go.inScene || !go.activeInHierarchy)
					continue;
				if (wantObjects)
					yield return go;
				foreach (Component c in go.components.ToArray())
					if (type.IsInstanceOfType(c))
						yield return c;
			}
		}

		internal static void AddObject(GameObject go) { gameObjects.Add(go); }

		internal static void AddComponent(Component c) {
			Type t = c.GetType();
			if (!loopMethodsByType.TryGetValue(t, out c.loopMethods)) {
				c.loopMethods = new MethodInfo[loopMessages.Length];
				for (int i = 0; i < loopMessages.Length; i++)
					c.loopMethods[i] = FindMethod(t, loopMessages[i], 0);
				loopMethodsByType[t] = c.loopMethods;
			}
			components.Add(c);
		}

		// the frame

		public static void Step() {
			Time.unscaledFrameDelta = frameStep;
			Time.unscaledNow += frameStep;
			Time.frameDelta = frameStep * Time.timeScale;
			Time.scaledTime += Time.frameDelta;

			StartPass();
			float fixedStep = Time.fixedDeltaTime;
			// Unlike Unity, where Time.maximumDeltaTime caps how much time one frame may cover,
			// this loop runs every fixed step still owed up to the scaled time. For example, a
			// frameStep of 0.1 with fixed steps of 0.02 gives five FixedUpdate passes in one
			// frame.
			while (fixedStep > 0f && Time.fixedNow + fixedStep <= Time.scaledTime + 1e-6) {
				Time.fixedNow += fixedStep;
				Time.inFixedUpdate = true;
				try {
					Phase(fixedUpdate);
				} finally {
					Time.inFixedUpdate = false;
				}
			}
			StartPass();
			Phase(update);
			RunInvokes();
			Phase(lateUpdate);
			RunDestroys();
			if (pendingScene != null) {
				string name = pendingScene;
				pendingScene = null;
				SwitchScene(name, true);
			}
			Input.NextFrame();
		}

		// Step() until that much real (unscaled) time has passed, or the game quits
		public static void Run(float seconds) {
			double end = Time.unscaledNow + seconds - frameStep * 0.5;
			while (Time.unscaledNow < end && !quit)
				Step();
		}

		public static void SendToAll(string message, params object[] args) {
			foreach (Component c in components.ToArray())
				if (!c.destroyed && c.awoken && c.gameObject.inScene && c.gameObject.activeInHierarchy)
					Send(c, message, args);
		}

		// tests: forget everything (no messages), clear scenes, time back to 0
		public static void Reset() {
			foreach (GameObject go in gameObjects) {
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			gameObjects.Clear();
			components.Clear();
			destroyQueue.Clear();
			invokes.Clear();
			collecting = null;
			sceneNames.Clear();
			builders.Clear();
			pendingScene = null;
			sceneName = null;
			sceneIndex = 0;
			quit = false;
			frameStep = 1f / 30f;
			Time.Reset();
			Resources.Clear();
			Input.NextFrame();
		}

		internal static void OpenURL(string url) {
			log("OpenURL: " + url);
			if (onOpenURL != null)
				onOpenURL(url);
		}

		static bool IsEnabled(Component c) { return !(c is Behaviour b) || b.isEnabled; }

		static bool IsRunning(Component c) {
			return !c.destroyed && IsEnabled(c) && c.gameObject.inScene && c.gameObject.activeInHierarchy;
		}

		static void StartPass() {
			foreach (Component c in components.ToArray())
				if (!c.started && c.awoken && IsRunning(c)) {
					c.started = true;
					if (c.loopMethods[start] != null)
						Call(c.loopMethods[start], c, noArgs);
				}
		}

		static void Phase(int message) {
			foreach (Component c in components.ToArray())
				if (c.started && c.loopMethods[message] != null && IsRunning(c))
					Call(c.loopMethods[message], c, noArgs);
		}

		// Awake and OnEnable

		// runs build(), then Awake and OnEnable on the components it made (at once when already inside such a run)
		internal static void Deferred(Action build) {
			if (collecting != null) {
				build();
				return;
			}
			var made = new List<Component>();
			collecting = made;
			try {
				build();
			} finally {
				collecting = null;
			}
			foreach (Component c in made)
				Wake(c);
		}

		// Awake (once) and OnEnable, if the component is in the scene, active and (for OnEnable) enabled
		internal static void Wake(Component c) {
			if (c.destroyed || !c.gameObject.inScene || !c.gameObject.activeInHierarchy)
				return;
			if (collecting != null) {
				collecting.Add(c);
				return;
			}
			if (!c.awoken) {
				c.awoken = true;
				Send(c, "Awake", noArgs);
			}
			if (!c.enableSent && IsRunning(c)) {
				c.enableSent = true;
				Send(c, "OnEnable", noArgs);
			}
		}

		internal static void WakeTree(GameObject go) {
			foreach (Component c in go.ComponentsInTree())
				Wake(c);
		}

		internal static void Disable(Component c) {
			if (!c.enableSent)
				return;
			c.enableSent = false;
			Send(c, "OnDisable", noArgs);
		}

		// Destroy

		internal static void QueueDestroy(Object obj) {
			if (!ReferenceEquals(obj, null))
				destroyQueue.Add(obj);
		}

		static void RunDestroys() {
			while (destroyQueue.Count > 0) {
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch)
					DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj) {
			if (ReferenceEquals(obj, null) || obj.destroyed)
				return;
			if (obj is GameObject go) {
				var tree = new List<Component>(go.ComponentsInTree());
				foreach (Component c in tree)
					Disable(c);
				foreach (Component c in tree)
					if (c.awoken && !c.destroyed && c.gameObject.inScene)
						Send(c, "OnDestroy", noArgs);
				go.transform.LeaveParent();
				foreach (Component c in tree) {
					c.destroyed = true;
					c.gameObject.destroyed = true;
				}
			} else if (obj is Component c) {
				// Destroying a Transform is ignored here without a word, while Unity also refuses
				// it but logs an error.
				if (c is Transform)
					return;
				Disable(c);
				if (c.awoken && c.gameObject.inScene)
					Send(c, "OnDestroy", noArgs);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			} else {
				obj.destroyed = true;
			}
			gameObjects.RemoveAll(g => g.destroyed);
			components.RemoveAll(k => k.destroyed);
		}

		// Invoke

		internal static void AddInvoke(MonoBehaviour target, string method, float delay) {
			invokes.Add(new Invocation { target = target, method = method, due = Time.scaledTime + delay });
		}

		static void RunInvokes() {
			var due = invokes.FindAll(i => i.due <= Time.scaledTime);
			due.Sort((a, b) => a.due.CompareTo(b.due));
			foreach (Invocation i in due) {
				if (!invokes.Contains(i))
					continue;
				if (i.target.destroyed || !i.target.gameObject.inScene) {
					invokes.Remove(i);
					continue;
				}
				invokes.Remove(i);
				MethodInfo m = FindMethod(i.target.GetType(), i.method, 0);
				if (m == null)
					log("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
				else
					Call(m, i.target, noArgs);
			}
		}

		// messages: methods found by name (public or not, declared in the class or a base), cached per type

		internal static MethodInfo FindMethod(Type type, string name, int argCount) {
			Dictionary<Type, MethodInfo> byType;
			if (!methods.TryGetValue((name, argCount), out byType)) {
				byType = new Dictionary<Type, MethodInfo>();
				methods[(name, argCount)] = byType;
			}
			MethodInfo found;
			if (byType.TryGetValue(type, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount) {
						found = m;
						break;
					}
			byType[type] = found;
			return found;
		}

		static void Send(Component c, string message, object[] args) {
			MethodInfo m = FindMethod(c.GetType(), message, args.Length);
			if (m != null)
				Call(m, c, args);
		}

		// an exception in a script is printed and the loop goes on, as in Unity's console
		static void Call(MethodInfo m, object target, object[] args) {
			try {
				m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			} catch (Exception e) {
				Report(e);
			}
		}

		static void Report(Exception e) {
			string trace = e.StackTrace ?? "";
			int end = trace.IndexOf('\n');
			string top = (end >= 0 ? trace.Substring(0, end) : trace).Trim();
			// Only the exception's type, message and first stack frame are logged, where Unity's
			// console shows the whole trace.
			log("Exception: " + e.GetType().Name + ": " + e.Message + (top.Length > 0 ? " (" + top + ")" : ""));
		}
	}
}
