// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// messages found by name, Instantiate/Destroy, coroutines, Invoke and the frame step that a host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class UnityException : Exception { }

	public class Object
	{
		[NonSerialized] internal bool destroyed_;
		[NonSerialized] string name_ = "";
		public HideFlags hideFlags;

		public virtual string name { get { return name_; } set { name_ = value; } }

		static bool alive(Object o) { return (object)o != null && !o.destroyed_; }
		public static bool operator ==(Object a, Object b) { return alive(a) || alive(b) ? ReferenceEquals(a, b) : true; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return alive(o); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && !alive(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// This uses the short type name, giving "Cube (GameObject)". Unity uses the full type
		/// name, giving "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, position, rotation); }

		public static void Destroy(Object obj) { Engine.DestroyLater(obj); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		/// <summary>
		/// Empty in this stub. In Unity this keeps the object's root alive across scene loads, but
		/// here it has no effect.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components_)
						if (type.IsInstanceOfType(c) && !c.destroyed_)
							return c;
			return null;
		}
	}

	public class GameObject : Object
	{
		[NonSerialized] internal List<Component> components_ = new List<Component>();
		[NonSerialized] internal bool active_ = true;
		[NonSerialized] internal bool template_;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			components_.Add(new Transform { gameObject_ = this });
			Engine.Register(this);
		}

		public Transform transform { get { return (Transform)components_[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active_; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!active_ || destroyed_)
					return false;
				Transform p = transform.parent_;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		internal bool live { get { return !template_ && !destroyed_ && !Engine.loading_ && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (value == active_)
				return;
			bool was = activeInHierarchy;
			List<GameObject> before = was ? transform.Subtree(true) : null;
			active_ = value;
			if (template_ || Engine.loading_)
				return;
			if (!was && activeInHierarchy)
				Engine.Activate(this);
			else if (was && !activeInHierarchy)
				Engine.Deactivate(before);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Engine.FillDefaults(c);
			c.gameObject_ = this;
			components_.Add(c);
			if (live)
				Engine.Wake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components_)
				if (type.IsInstanceOfType(c) && !c.destroyed_)
					return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components_)
				if (c is T t && !c.destroyed_)
					found.Add(t);
			return found.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			foreach (GameObject go in transform.Subtree(includeInactive))
				foreach (Component c in go.components_)
					if (c is T t && !c.destroyed_)
						found.Add(t);
			return found.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent_)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			// Unlike Unity, this stub makes no activeInHierarchy check, so the object's
			// MonoBehaviours receive the message even when the GameObject is inactive. Unity sends
			// no messages to inactive objects.
			foreach (Component c in components_.ToArray())
				if (c is MonoBehaviour mb && !c.destroyed_)
					received |= Engine.Call(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject gameObject_;

		public GameObject gameObject { get { return gameObject_; } }
		public Transform transform { get { return gameObject_.transform; } }
		public override string name { get { return gameObject_.name; } set { gameObject_.name = value; } }

		public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject_.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject_.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject_.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { gameObject_.SendMessage(methodName); }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool enabled_ = true;

		public bool enabled
		{
			get { return enabled_; }
			set
			{
				if (value == enabled_)
					return;
				enabled_ = value;
				if (this is MonoBehaviour mb && gameObject_.live && mb.awoken_)
					Engine.Call(mb, value ? "OnEnable" : "OnDisable", null);
			}
		}
		public bool isActiveAndEnabled { get { return enabled_ && gameObject_.activeInHierarchy; } }
	}

	public class Coroutine : YieldInstruction
	{
		internal Stack<IEnumerator> stack_ = new Stack<IEnumerator>();
		internal MonoBehaviour owner_;
		internal object wait_;
		internal float until_;
		internal bool done_;
		internal string methodName_;
		internal IEnumerator routine_;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken_;
		[NonSerialized] internal bool started_;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName_ == methodName); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine_ == routine); }

		public void Invoke(string methodName, float time) { Engine.invokes_.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time }); }
		public void CancelInvoke(string methodName) { Engine.invokes_.RemoveAll(i => i.owner == this && i.method == methodName); }
	}

	/// <summary>
	/// The host side of the stand-in: scene loading, templates, the frame step and the message loop.
	/// </summary>
	public static class Engine
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float at; }

		static List<GameObject> objects_ = new List<GameObject>();
		static List<Coroutine> coroutines_ = new List<Coroutine>();
		internal static List<Invocation> invokes_ = new List<Invocation>();
		static List<Object> destroys_ = new List<Object>();
		static Dictionary<(Type, string), MethodInfo> methods_ = new Dictionary<(Type, string), MethodInfo>();
		internal static bool loading_;
		internal static event Action<float, float> OnStep;
		internal static event Action OnReset;

		/// <summary>Every object made until EndLoad waits, as a scene being loaded, for its Awake.</summary>
		public static void BeginLoad() { loading_ = true; }
		public static void EndLoad()
		{
			loading_ = false;
			foreach (GameObject go in objects_.ToArray())
				if (go.transform.parent_ == null && go.activeInHierarchy && !go.template_)
					Activate(go);
		}

		/// <summary>Makes an object and its children a template (a prefab or an asset): kept out of the scene.</summary>
		public static T MakeTemplate<T>(T obj) where T : Object
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			foreach (GameObject g in go.transform.Subtree(true))
				g.template_ = true;
			return obj;
		}

		/// <summary>Clears the scene, for a new start in the same process.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects_)
			{
				go.destroyed_ = true;
				foreach (Component c in go.components_)
					c.destroyed_ = true;
			}
			objects_.Clear();
			coroutines_.Clear();
			invokes_.Clear();
			destroys_.Clear();
			Time.Reset();
			Application.quitting = false;
			Input.SetTouches();
			OnReset?.Invoke();
		}

		public static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in objects_.ToArray())
				if (!go.template_ && !go.destroyed_)
					yield return go;
		}

		/// <summary>One frame of dt seconds of real time.</summary>
		public static void Step(float dt)
		{
			// This frame step never sends FixedUpdate and has no fixed-timestep loop. Unity calls
			// FixedUpdate on its own fixed interval, separate from Update.
			Time.Advance(dt);
			foreach (MonoBehaviour mb in Live())
				if (!mb.started_ && mb.enabled_)
				{
					mb.started_ = true;
					Call(mb, "Start", null);
				}
			foreach (MonoBehaviour mb in Live())
				if (mb.started_ && mb.enabled_)
					Call(mb, "Update", null);
			RunCoroutines(false);
			foreach (Invocation i in invokes_.ToArray())
				if (i.at <= Time.time && invokes_.Remove(i) && !i.owner.destroyed_)
					Call(i.owner, i.method, null);
			OnStep?.Invoke(Time.deltaTime, Time.unscaledDeltaTime);
			foreach (MonoBehaviour mb in Live())
				if (mb.started_ && mb.enabled_)
					Call(mb, "LateUpdate", null);
			RunCoroutines(true);
			foreach (Object d in destroys_.ToArray())
				if (destroys_.Remove(d))
					DestroyNow(d);
		}

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects_.ToArray())
				if (go.live)
					foreach (Component c in go.components_)
						if (c is MonoBehaviour mb && mb.awoken_ && !mb.destroyed_)
							list.Add(mb);
			return list;
		}

		internal static void Register(GameObject go) { objects_.Add(go); }

		internal static void Wake(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.destroyed_)
				return;
			if (!mb.awoken_)
			{
				mb.awoken_ = true;
				Call(mb, "Awake", null);
			}
			if (mb.enabled_ && !mb.destroyed_ && mb.gameObject_.activeInHierarchy)
				Call(mb, "OnEnable", null);
		}

		internal static void Activate(GameObject root)
		{
			foreach (GameObject go in root.transform.Subtree(false))
				foreach (Component c in go.components_.ToArray())
					if (go.activeInHierarchy)
						Wake(c);
		}

		internal static void Deactivate(List<GameObject> before)
		{
			foreach (GameObject go in before)
				foreach (Component c in go.components_.ToArray())
					if (c is MonoBehaviour mb && mb.awoken_)
					{
						StopCoroutines(mb, co => true);
						if (mb.enabled_)
							Call(mb, "OnDisable", null);
					}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods_.TryGetValue((type, name), out MethodInfo found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1)
					{
						found = m;
						if (m.GetParameters().Length == 0)
							break;
					}
			methods_[(type, name)] = found;
			return found;
		}

		/// <summary>Calls a message by name; a method with one parameter gets value. Returns whether one was found.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null)
				return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				object result = m.Invoke(mb, args);
				if (result is IEnumerator routine && m.ReturnType == typeof(IEnumerator))
					StartCoroutine(mb, routine, name);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
			return true;
		}

		/// <summary>An exception thrown by script code goes to standard error, as to Unity's console, and the frame goes on.</summary>
		internal static void Report(Exception e) { Console.Error.WriteLine(e); }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine { owner_ = owner, methodName_ = methodName, routine_ = routine };
			co.stack_.Push(routine);
			coroutines_.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in coroutines_.ToArray())
				if (co.owner_ == (object)owner && which(co))
				{
					co.done_ = true;
					coroutines_.Remove(co);
				}
		}

		static bool Waiting(Coroutine co, bool endOfFrame)
		{
			object w = co.wait_;
			if (w is WaitForEndOfFrame)
				return !endOfFrame;
			if (endOfFrame)
				return true;
			if (w is WaitForSeconds)
				return Time.time < co.until_;
			if (w is Coroutine inner)
				return !inner.done_;
			// Here the coroutine resumes in the pass after Update of any frame whose scaled
			// deltaTime is nonzero. Unity resumes it after its next fixed physics step, which runs
			// before Update and need not occur in every frame.
			if (w is WaitForFixedUpdate)
				return Time.deltaTime == 0; // no fixed step runs while time stands still
			return false;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines_.ToArray())
				if (!co.done_ && co.owner_.destroyed_ == false && co.owner_.gameObject_.activeInHierarchy && !Waiting(co, endOfFrame))
					Advance(co);
		}

		static void Advance(Coroutine co)
		{
			while (!co.done_)
			{
				IEnumerator top = co.stack_.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Report(e); // the coroutine ends there
					co.done_ = true;
					coroutines_.Remove(co);
					return;
				}
				if (!more)
				{
					co.stack_.Pop();
					if (co.stack_.Count == 0)
					{
						co.done_ = true;
						coroutines_.Remove(co);
					}
					continue;
				}
				object w = top.Current;
				if (w is IEnumerator nested)
				{
					co.stack_.Push(nested);
					continue;
				}
				co.wait_ = w;
				if (w is WaitForSeconds s)
					co.until_ = Time.time + s.seconds_;
				return;
			}
		}

		internal static void DestroyLater(Object obj)
		{
			if ((object)obj != null)
				destroys_.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed_)
				return;
			if (obj is GameObject go)
			{
				List<GameObject> all = go.transform.Subtree(true);
				if (go.live)
					Deactivate(go.transform.Subtree(false));
				foreach (GameObject g in all)
					foreach (Component c in g.components_.ToArray())
						DestroyComponent(c, false);
				foreach (GameObject g in all)
				{
					g.destroyed_ = true;
					objects_.Remove(g);
				}
				go.transform.parent_?.children_.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				// Destroying a Transform here destroys its whole GameObject. Unity refuses to
				// destroy a Transform component and logs an error instead.
				if (c is Transform)
					DestroyNow(c.gameObject);
				else
					DestroyComponent(c, true);
			}
			else
				obj.destroyed_ = true;
		}

		static void DestroyComponent(Component c, bool alone)
		{
			if (c.destroyed_)
				return;
			if (c is MonoBehaviour mb && mb.awoken_ && !c.gameObject_.template_)
			{
				if (alone && mb.enabled_ && c.gameObject_.activeInHierarchy)
					Call(mb, "OnDisable", null);
				StopCoroutines(mb, co => true);
				invokes_.RemoveAll(i => i.owner == mb);
				Call(mb, "OnDestroy", null);
			}
			c.destroyed_ = true;
			if (alone)
				c.gameObject_.components_.Remove(c);
		}

		internal static void SendToAll(string message)
		{
			foreach (MonoBehaviour mb in Live())
				Call(mb, message, null);
		}

		// ---- Instantiate: clones a hierarchy, copies serialized fields and remaps references inside it.

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			// Only a GameObject or a Component can be cloned here. Any other Object, such as a
			// ScriptableObject, leaves source null and throws, whereas Unity clones it.
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneObjects(source, map);
			foreach (var pair in map)
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map);
			root.name = source.name + "(Clone)";
			Transform t = root.transform;
			t.parent_ = null;
			if (position.HasValue)
				t.position = position.Value;
			if (rotation.HasValue)
				t.rotation = rotation.Value;
			if (root.live)
				Activate(root);
			return map[original];
		}

		static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.active_ = source.active_;
			copy.hideFlags = source.hideFlags;
			map[source] = copy;
			map[source.transform] = copy.transform;
			Transform st = source.transform, ct = copy.transform;
			ct.localPosition_ = st.localPosition_;
			ct.localRotation_ = st.localRotation_;
			ct.localScale_ = st.localScale_;
			foreach (Component c in source.components_)
				if (!(c is Transform) && !c.destroyed_)
				{
					Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
					cc.gameObject_ = copy;
					if (c is Behaviour b)
						((Behaviour)cc).enabled_ = b.enabled_;
					copy.components_.Add(cc);
					map[c] = cc;
				}
			foreach (Transform child in st.children_)
			{
				GameObject cchild = CloneObjects(child.gameObject, map);
				cchild.transform.parent_ = ct;
				ct.children_.Add(cchild.transform);
			}
			return copy;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute)))
				return false;
			if (f.DeclaringType.Assembly == typeof(Engine).Assembly)
				return !f.IsInitOnly;
			return f.IsPublic || f.IsDefined(typeof(SerializeField));
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f) && Copyable(f.FieldType))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		/// <summary>As Unity's serializer does: serialized arrays, lists and strings of a script start empty, not null.</summary>
		internal static void FillDefaults(object o)
		{
			for (Type t = o.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f) && f.GetValue(o) == null)
					{
						if (f.FieldType == typeof(string))
							f.SetValue(o, "");
						else if (f.FieldType.IsArray && Copyable(f.FieldType))
							f.SetValue(o, Array.CreateInstance(f.FieldType.GetElementType(), 0));
						else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && Copyable(f.FieldType))
							f.SetValue(o, Activator.CreateInstance(f.FieldType));
					}
		}

		static bool Copyable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return Copyable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Copyable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t))
				return false;
			// Any struct is copied here, even without [Serializable]. Unity's serializer skips
			// custom structs that lack that attribute.
			return t.IsValueType || t.IsSerializable || t.Assembly == typeof(Engine).Assembly;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
				return value;
			if (value is Object o)
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			object result = value.GetType().IsValueType ? value : Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, result, map);
			return result;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds_;
		public WaitForSeconds(float seconds) { seconds_ = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeScale = 1.0f;

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			// There is no upper cap on deltaTime. Unity clamps deltaTime to Time.maximumDeltaTime,
			// but here one long step passes its full scaled length to deltaTime and time.
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = 0;
			timeScale = 1.0f;
		}
	}

	public static class Application
	{
		/// <summary>
		/// This is a fixed relative path, unlike Unity, which gives a platform-specific absolute
		/// folder.
		/// </summary>
		public static string persistentDataPath { get; set; } = "saves";
		public static int targetFrameRate = -1;
		/// <summary>Set once Quit has run OnApplicationQuit everywhere; the host then stops.</summary>
		public static bool quitting { get; internal set; }

		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit");
			quitting = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { }
	/// <summary>
	/// The arguments are dropped, unlike Unity, whose RangeAttribute keeps min and max as fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
