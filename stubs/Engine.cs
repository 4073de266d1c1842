// Stand-in for the Unity engine's object model and player loop (UnityEngine): Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, ScriptableObject, coroutines, and the host's Engine.RunFrame / Engine.Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		internal Type[] m_Types;

		public RequireComponent(Type requiredComponent) {
			m_Types = new Type[] { requiredComponent };
		}
	}

	/// <summary>
	/// Base of everything the engine owns. A destroyed object compares equal to null, like Unity.
	/// </summary>
	public class Object {
		string m_Name = "";
		internal bool m_Destroyed;

		public virtual string name {
			get { return m_Name; }
			set { m_Name = value; }
		}

		static bool CompareBaseObjects(Object lhs, Object rhs) {
			bool lhsNull = ReferenceEquals(lhs, null);
			bool rhsNull = ReferenceEquals(rhs, null);
			if (lhsNull && rhsNull) return true;
			if (rhsNull) return lhs.m_Destroyed;
			if (lhsNull) return rhs.m_Destroyed;
			return ReferenceEquals(lhs, rhs);
		}

		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }

		public override bool Equals(object other) {
			Object o = other as Object;
			if (ReferenceEquals(o, null) && other != null) return false;
			return CompareBaseObjects(this, o);
		}

		public override int GetHashCode() {
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Engine.Instantiate(original);
		}

		/// <summary>Removed at the end of the frame.</summary>
		public static void Destroy(Object obj) {
			Engine.ScheduleDestroy(obj, 0f);
		}

		/// <summary>Removed at the end of the first frame t seconds of game time from now.</summary>
		public static void Destroy(Object obj, float t) {
			Engine.ScheduleDestroy(obj, t);
		}

		/// <summary>
		/// Only components are searched, so asking for GameObject gives null in this stub, whereas
		/// Unity finds an active GameObject.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Object {
			return (T)Engine.FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type) {
			return Engine.FindObjectOfType(type);
		}

		/// <summary>
		/// Only components are searched, so FindObjectsOfType&lt;GameObject&gt;() gives an empty
		/// array in this stub, whereas Unity returns every active GameObject.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> found = new List<T>();
			foreach (Component c in Engine.s_Components) {
				T t = c as T;
				if (!ReferenceEquals(t, null) && !c.m_Destroyed && c.gameObject.activeInHierarchy) {
					found.Add(t);
				}
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		// Whether Awake/OnEnable were last run for the active state (set by Engine.RefreshLiveness).
		internal bool m_Live;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) {
			this.name = name;
			Engine.s_GameObjects.Add(this);
			m_Transform = new Transform();
			Engine.AttachComponent(this, m_Transform);
			m_Live = true;
		}

		public Transform transform { get { return m_Transform; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy {
			get {
				if (m_Destroyed || !m_ActiveSelf) return false;
				Transform p = m_Transform.m_Parent;
				return ReferenceEquals(p, null) || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value) {
			// A destroyed GameObject silently ignores SetActive in this stub, whereas Unity throws
			// MissingReferenceException when a destroyed object is used.
			if (m_Destroyed) return;
			m_ActiveSelf = value;
			Engine.RefreshLiveness(this);
		}

		/// <summary>The old Unity shortcut for GetComponent&lt;Renderer&gt;().</summary>
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public Component GetComponent(Type type) {
			foreach (Component c in m_Components) {
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			}
			return null;
		}

		public T GetComponent<T>() {
			Component c = GetComponent(typeof(T));
			return ReferenceEquals(c, null) ? default(T) : (T)(object)c;
		}

		/// <summary>Self first, then children depth first (inactive ones too).</summary>
		public T GetComponentInChildren<T>() {
			T own = GetComponent<T>();
			if (own != null) return own;
			foreach (Transform child in m_Transform.m_Children) {
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		/// <summary>Self included, inactive children included.</summary>
		public T[] GetComponentsInChildren<T>() {
			// Unity's parameterless GetComponentsInChildren leaves out components on inactive
			// objects unless includeInactive is true; this stub collects them as well.
			List<T> found = new List<T>();
			CollectInChildren(found);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found) {
			foreach (Component c in m_Components) {
				if (c is T && !c.m_Destroyed) found.Add((T)(object)c);
			}
			foreach (Transform child in m_Transform.m_Children) {
				child.gameObject.CollectInChildren(found);
			}
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Adds [RequireComponent] types first; on a live object Awake (and OnEnable) run at once.
		/// </summary>
		public Component AddComponent(Type type) {
			if (type == typeof(Transform)) {
				Debug.LogError("Can't add a second Transform to " + name);
				return m_Transform;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type needed in req.m_Types) {
					if (needed != null && ReferenceEquals(GetComponent(needed), null)) {
						AddComponent(needed);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Engine.AttachComponent(this, c);
			Engine.InitSerializedCollections(c);
			if (m_Live) {
				Engine.Activate(c);
			}
			return c;
		}

		/// <summary>A live object with this exact name, or null.</summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in Engine.s_GameObjects) {
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}
	}

	public class Component : Object {
		internal GameObject m_GameObject;
		internal bool m_Awoken;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return ReferenceEquals(m_GameObject, null) ? null : m_GameObject.m_Transform; } }

		public override string name {
			get { return ReferenceEquals(m_GameObject, null) ? base.name : m_GameObject.name; }
			set {
				if (ReferenceEquals(m_GameObject, null)) base.name = value;
				else m_GameObject.name = value;
			}
		}

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
	}

	/// <summary>
	/// Position is parent position + localPosition (parent scale and rotation are not applied).
	/// </summary>
	public class Transform : Component, IEnumerable {
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
		Vector3 m_LocalScale = Vector3.one;
		Vector3 m_EulerAngles = new Vector3(0f, 0f, 0f);

		public Vector3 localPosition {
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Vector3 position {
			get { return ReferenceEquals(m_Parent, null) ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
			set { m_LocalPosition = ReferenceEquals(m_Parent, null) ? value : value - m_Parent.position; }
		}

		public Vector3 localScale {
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		/// <summary>Adds to the Euler angles (degrees, each kept in [0, 360)).</summary>
		public void Rotate(float xAngle, float yAngle, float zAngle) {
			// Unity's Rotate turns about the object's local axes by composing rotations. Adding
			// Euler angles per axis, as this stub does, matches Unity only in simple cases, such
			// as when every turn uses the same single axis.
			m_EulerAngles = new Vector3(WrapAngle(m_EulerAngles.x + xAngle), WrapAngle(m_EulerAngles.y + yAngle), WrapAngle(m_EulerAngles.z + zAngle));
		}

		static float WrapAngle(float a) {
			a = a % 360f;
			return a < 0f ? a + 360f : a;
		}

		/// <summary>Like Unity's `transform.parent =`: keeps the world position.</summary>
		public Transform parent {
			set { SetParent(value); }
		}

		void SetParent(Transform newParent) {
			if (m_Destroyed) return;
			if (!ReferenceEquals(newParent, null)) {
				if (newParent.m_Destroyed) return;
				for (Transform t = newParent; !ReferenceEquals(t, null); t = t.m_Parent) {
					if (ReferenceEquals(t, this)) {
						Debug.LogError("Can't parent " + name + " under itself or its own child");
						return;
					}
				}
			}
			Vector3 world = position;
			if (!ReferenceEquals(m_Parent, null)) m_Parent.m_Children.Remove(this);
			m_Parent = newParent;
			if (!ReferenceEquals(newParent, null)) newParent.m_Children.Add(this);
			position = world;
			Engine.RefreshLiveness(gameObject);
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index) { return m_Children[index]; }

		/// <summary>Enumerates a snapshot, so children may be destroyed or moved meanwhile.</summary>
		public IEnumerator GetEnumerator() {
			return new List<Transform>(m_Children).GetEnumerator();
		}

		internal void CopyLocalFrom(Transform other) {
			m_LocalPosition = other.m_LocalPosition;
			m_LocalScale = other.m_LocalScale;
			m_EulerAngles = other.m_EulerAngles;
		}
	}

	public class Behaviour : Component {
		/// <summary>
		/// Unity's Behaviour offers a public enabled property; this stub has none.
		/// </summary>
		[SerializeField] internal bool m_Enabled = true;
		// Whether OnEnable has run and OnDisable has not since.
		internal bool m_EnabledLive;
	}

	public class MonoBehaviour : Behaviour {
		internal bool m_Started;
		internal bool m_StartQueued;

		/// <summary>Runs the routine at once up to its first yield, like Unity.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			return Engine.StartCoroutine(this, routine, null);
		}

		/// <summary>Finds the IEnumerator method by name (base classes and private ones too).</summary>
		public Coroutine StartCoroutine(string methodName) {
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + name + ": no such IEnumerator method");
				return null;
			}
			IEnumerator routine;
			try {
				routine = (IEnumerator)m.Invoke(this, null);
			}
			catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
				return null;
			}
			return Engine.StartCoroutine(this, routine, methodName);
		}

		/// <summary>Stops the coroutines of this behaviour started by that method name.</summary>
		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in Engine.s_Coroutines) {
				if (ReferenceEquals(c.m_Owner, this) && c.m_MethodName == methodName) c.m_Stopped = true;
			}
		}

		public void StopAllCoroutines() {
			Engine.StopCoroutinesOf(this);
		}
	}

	public class ScriptableObject : Object {
		/// <summary>
		/// Unity sends Awake and OnEnable to a ScriptableObject made by CreateInstance; this stub
		/// sends no messages.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject {
			T so = (T)Activator.CreateInstance(typeof(T), true);
			Engine.InitSerializedCollections(so);
			return so;
		}
	}

	public sealed class WaitForSeconds {
		internal float m_Seconds;

		public WaitForSeconds(float seconds) {
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame {
	}

	public sealed class Coroutine {
		internal enum Wait { None, NextFrame, Seconds, EndOfFrame }

		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Stopped;
		internal Wait m_Wait;
		internal double m_Due;
		internal int m_YieldFrame;

		/// <summary>Advances to the next yield and records what it waits for.</summary>
		internal void Step() {
			m_Wait = Wait.None;
			bool more;
			try {
				more = m_Routine.MoveNext();
			}
			catch (Exception e) {
				Debug.LogError(e);
				more = false;
			}
			if (!more || m_Stopped) {
				m_Stopped = true;
				return;
			}
			object y = m_Routine.Current;
			m_YieldFrame = Engine.s_FrameCount;
			if (y is WaitForSeconds) {
				m_Wait = Wait.Seconds;
				m_Due = Engine.s_Time + ((WaitForSeconds)y).m_Seconds;
			}
			else if (y is WaitForEndOfFrame) {
				m_Wait = Wait.EndOfFrame;
			}
			else {
				// null and anything unknown resume next frame.
				m_Wait = Wait.NextFrame;
			}
		}
	}

	/// <summary>
	/// The host's side of the engine (not a Unity API): one call runs one frame.
	/// </summary>
	public static class Engine {
		const double TimeEpsilon = 1e-5;

		internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		// Every component in creation order; Update runs in this order.
		internal static readonly List<Component> s_Components = new List<Component>();
		internal static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Object> s_PendingOrder = new List<Object>();
		static readonly Dictionary<Object, double> s_PendingDue = new Dictionary<Object, double>(ReferenceEqualityComparer.Instance);
		internal static int s_FrameCount;
		internal static double s_Time;
		internal static float s_DeltaTime;

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_MethodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static readonly Dictionary<Type, List<FieldInfo>> s_FieldCache = new Dictionary<Type, List<FieldInfo>>();

		/// <summary>
		/// Runs one frame of deltaTime seconds of game time: input edges, pending Starts, Updates,
		/// tweens, coroutines (null / due WaitForSeconds), WaitForEndOfFrame coroutines, due destroys.
		/// </summary>
		public static void RunFrame(float deltaTime) {
			s_FrameCount++;
			s_DeltaTime = deltaTime;
			s_Time += deltaTime;
			Input.UpdateEdges();

			RunStarts();

			int count = s_Components.Count;
			for (int i = 0; i < count; i++) {
				MonoBehaviour mb = s_Components[i] as MonoBehaviour;
				if (ReferenceEquals(mb, null) || mb.m_Destroyed || !mb.m_Started || !mb.m_EnabledLive) continue;
				// Only Update is sent each frame. Unity also sends FixedUpdate and LateUpdate,
				// which never run in this stub.
				CallMessage(mb, "Update");
			}

			global::Go.UpdateTweens(deltaTime);

			count = s_Coroutines.Count;
			for (int i = 0; i < count; i++) {
				Coroutine c = s_Coroutines[i];
				if (c.m_Stopped || c.m_YieldFrame >= s_FrameCount) continue;
				bool ready = (c.m_Wait == Coroutine.Wait.NextFrame)
					|| (c.m_Wait == Coroutine.Wait.Seconds && s_Time >= c.m_Due - TimeEpsilon);
				if (ready) c.Step();
			}

			List<Coroutine> endOfFrame = new List<Coroutine>();
			foreach (Coroutine c in s_Coroutines) {
				if (!c.m_Stopped && c.m_Wait == Coroutine.Wait.EndOfFrame) endOfFrame.Add(c);
			}
			foreach (Coroutine c in endOfFrame) {
				if (!c.m_Stopped) c.Step();
			}

			RunDestroys();

			s_GameObjects.RemoveAll(delegate(GameObject go) { return go.m_Destroyed; });
			s_Components.RemoveAll(delegate(Component c) { return c.m_Destroyed; });
			s_Coroutines.RemoveAll(delegate(Coroutine c) { return c.m_Stopped; });
		}

		/// <summary>
		/// Forgets every object (they then read as destroyed, == null), coroutine, pending destroy and
		/// tween; Time back to 0, Input cleared, Camera.main null, Application.QuitRequested false.
		/// Calls no messages.
		/// </summary>
		public static void Reset() {
			foreach (GameObject go in s_GameObjects) {
				go.m_Destroyed = true;
				go.m_Live = false;
			}
			foreach (Component c in s_Components) c.m_Destroyed = true;
			foreach (Coroutine c in s_Coroutines) c.m_Stopped = true;
			s_GameObjects.Clear();
			s_Components.Clear();
			s_StartQueue.Clear();
			s_Coroutines.Clear();
			s_PendingOrder.Clear();
			s_PendingDue.Clear();
			s_FrameCount = 0;
			s_Time = 0;
			s_DeltaTime = 0f;
			Input.ResetState();
			Camera.main = null;
			Application.QuitRequested = false;
			global::Go.ClearTweens();
			global::dfTweenPlayableBase.ResetPlayCounter();
		}

		// ---- messages ----

		/// <summary>The most derived parameterless instance method of that name, any access.</summary>
		internal static MethodInfo FindMethod(Type type, string name) {
			Dictionary<string, MethodInfo> byName;
			if (!s_MethodCache.TryGetValue(type, out byName)) {
				byName = new Dictionary<string, MethodInfo>();
				s_MethodCache[type] = byName;
			}
			MethodInfo found;
			if (byName.TryGetValue(name, out found)) return found;
			found = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) {
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (found != null) break;
			}
			byName[name] = found;
			return found;
		}

		static void CallMessage(Component c, string message) {
			if (!(c is MonoBehaviour)) return;
			MethodInfo m = FindMethod(c.GetType(), message);
			if (m == null) return;
			object result;
			try {
				result = m.Invoke(c, null);
			}
			catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
				return;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null) StartCoroutine((MonoBehaviour)c, routine, null);
		}

		// ---- life cycle ----

		internal static void AttachComponent(GameObject go, Component c) {
			c.m_GameObject = go;
			go.m_Components.Add(c);
			s_Components.Add(c);
		}

		/// <summary>The component's object has become (or is) live: Awake once, OnEnable, queue Start.</summary>
		internal static void Activate(Component c) {
			if (c.m_Destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (!ReferenceEquals(mb, null) && mb.m_Enabled) QueueStart(mb);
			if (!c.m_Awoken) {
				c.m_Awoken = true;
				CallMessage(c, "Awake");
			}
			Behaviour b = c as Behaviour;
			if (!ReferenceEquals(b, null) && b.m_Enabled && !b.m_EnabledLive && !b.m_Destroyed && b.gameObject.m_Live) {
				EnableBehaviour(b);
			}
		}

		static void QueueStart(MonoBehaviour mb) {
			if (mb.m_Started || mb.m_StartQueued) return;
			mb.m_StartQueued = true;
			s_StartQueue.Add(mb);
		}

		internal static void EnableBehaviour(Behaviour b) {
			if (b.m_EnabledLive) return;
			b.m_EnabledLive = true;
			MonoBehaviour mb = b as MonoBehaviour;
			if (!ReferenceEquals(mb, null)) QueueStart(mb);
			CallMessage(b, "OnEnable");
		}

		internal static void DisableBehaviour(Behaviour b) {
			if (!b.m_EnabledLive) return;
			b.m_EnabledLive = false;
			CallMessage(b, "OnDisable");
		}

		/// <summary>
		/// Brings the subtree's Awake/OnEnable/OnDisable and coroutines in line with activeInHierarchy.
		/// </summary>
		internal static void RefreshLiveness(GameObject go) {
			bool live = go.activeInHierarchy;
			if (live != go.m_Live) {
				go.m_Live = live;
				List<Component> comps = new List<Component>(go.m_Components);
				foreach (Component c in comps) {
					if (!go.m_Live || go.m_Destroyed) break;
					if (live) {
						Activate(c);
					}
				}
				if (!live) {
					foreach (Component c in comps) {
						if (c.m_Destroyed) continue;
						MonoBehaviour mb = c as MonoBehaviour;
						if (!ReferenceEquals(mb, null)) StopCoroutinesOf(mb);
						Behaviour b = c as Behaviour;
						if (!ReferenceEquals(b, null)) DisableBehaviour(b);
					}
				}
			}
			foreach (Transform child in new List<Transform>(go.m_Transform.m_Children)) {
				RefreshLiveness(child.gameObject);
			}
		}

		static void RunStarts() {
			int guard = 0;
			while (s_StartQueue.Count > 0 && guard++ < 1000) {
				List<MonoBehaviour> batch = new List<MonoBehaviour>(s_StartQueue);
				s_StartQueue.Clear();
				foreach (MonoBehaviour mb in batch) {
					mb.m_StartQueued = false;
					// A behaviour not live now is queued again when it next becomes live and enabled.
					if (mb.m_Destroyed || mb.m_Started || !mb.m_EnabledLive) continue;
					mb.m_Started = true;
					CallMessage(mb, "Start");
				}
			}
		}

		// ---- instantiate ----

		internal static Object Instantiate(Object original) {
			if (ReferenceEquals(original, null) || original.m_Destroyed) {
				throw new ArgumentException("The Object you want to instantiate is null or destroyed.");
			}
			ScriptableObject so = original as ScriptableObject;
			if (!ReferenceEquals(so, null)) {
				Object copy = (Object)Activator.CreateInstance(so.GetType(), true);
				copy.name = so.name + "(Clone)";
				CopyFields(so, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
				InitSerializedCollections(copy);
				return copy;
			}
			GameObject source = original as GameObject;
			if (ReferenceEquals(source, null)) {
				Component comp = original as Component;
				if (ReferenceEquals(comp, null)) throw new ArgumentException("Can't instantiate " + original.GetType().Name);
				source = comp.gameObject;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(source, null, map, pairs);
			root.name = source.name + "(Clone)";
			root.m_Transform.localPosition = source.m_Transform.position;

			foreach (KeyValuePair<Component, Component> pair in pairs) {
				CopyFields(pair.Key, pair.Value, map);
				InitSerializedCollections(pair.Value);
				Behaviour b = pair.Value as Behaviour;
				if (!ReferenceEquals(b, null)) b.m_Enabled = ((Behaviour)pair.Key).m_Enabled;
			}

			RefreshLiveness(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs) {
			GameObject clone = new GameObject(source.name);
			clone.m_Live = false;
			clone.m_ActiveSelf = source.m_ActiveSelf;
			clone.m_Transform.CopyLocalFrom(source.m_Transform);
			if (!ReferenceEquals(parent, null)) {
				clone.m_Transform.m_Parent = parent;
				parent.m_Children.Add(clone.m_Transform);
			}
			map[source] = clone;
			map[source.m_Transform] = clone.m_Transform;
			foreach (Component c in source.m_Components) {
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				AttachComponent(clone, copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.m_Transform.m_Children) {
				if (!child.m_Destroyed) CloneTree(child.gameObject, clone.m_Transform, map, pairs);
			}
			return clone;
		}

		/// <summary>Public and [SerializeField] instance fields, base classes included, not delegates.</summary>
		static List<FieldInfo> SerializedFields(Type type) {
			List<FieldInfo> fields;
			if (s_FieldCache.TryGetValue(type, out fields)) return fields;
			fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) fields.Add(f);
				}
			}
			s_FieldCache[type] = fields;
			return fields;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
			foreach (FieldInfo f in SerializedFields(from.GetType())) {
				f.SetValue(to, MapValue(f.GetValue(from), map));
			}
		}

		/// <summary>References into the cloned hierarchy point at the clones; arrays and lists are new.</summary>
		static object MapValue(object value, Dictionary<Object, Object> map) {
			if (value == null) return null;
			Object uo = value as Object;
			if (!ReferenceEquals(uo, null)) {
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : value;
			}
			Array array = value as Array;
			if (array != null && array.Rank == 1) {
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(MapValue(array.GetValue(i), map), i);
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(MapValue(item, map));
				return list;
			}
			// Any other reference value, such as an instance of a [Serializable] class, is shared
			// by the original and the clone in this stub. Unity's Instantiate gives the clone its
			// own copy of such serialized fields.
			return value;
		}

		/// <summary>Like Unity's serializer: null serialized array / List fields become empty ones.</summary>
		internal static void InitSerializedCollections(Object o) {
			foreach (FieldInfo f in SerializedFields(o.GetType())) {
				if (f.GetValue(o) != null) continue;
				Type ft = f.FieldType;
				if (ft.IsArray && ft.GetArrayRank() == 1) {
					f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
				}
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) {
					f.SetValue(o, Activator.CreateInstance(ft));
				}
			}
		}

		// ---- find ----

		internal static Object FindObjectOfType(Type type) {
			foreach (Component c in s_Components) {
				if (!c.m_Destroyed && type.IsInstanceOfType(c) && c.m_GameObject.activeInHierarchy) return c;
			}
			return null;
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float t) {
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
			double due = s_Time + Math.Max(0f, t);
			double existing;
			if (s_PendingDue.TryGetValue(obj, out existing)) {
				if (due < existing) s_PendingDue[obj] = due;
				return;
			}
			s_PendingDue[obj] = due;
			s_PendingOrder.Add(obj);
		}

		static void RunDestroys() {
			int guard = 0;
			while (guard++ < 100) {
				List<Object> due = new List<Object>();
				foreach (Object o in s_PendingOrder) {
					if (s_PendingDue[o] <= s_Time + TimeEpsilon) due.Add(o);
				}
				if (due.Count == 0) return;
				foreach (Object o in due) {
					s_PendingOrder.Remove(o);
					s_PendingDue.Remove(o);
				}
				foreach (Object o in due) DestroyNow(o);
			}
		}

		static void CollectTree(GameObject go, List<GameObject> all) {
			all.Add(go);
			foreach (Transform child in go.m_Transform.m_Children) CollectTree(child.gameObject, all);
		}

		static void DestroyNow(Object obj) {
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			Component single = obj as Component;
			List<Component> comps = new List<Component>();
			List<GameObject> gos = new List<GameObject>();
			if (!ReferenceEquals(go, null)) {
				CollectTree(go, gos);
				foreach (GameObject g in gos) comps.AddRange(g.m_Components);
			}
			else if (!ReferenceEquals(single, null)) {
				if (single is Transform) {
					Debug.LogError("Destroying the Transform of " + single.name + " is not allowed; destroy the GameObject.");
					return;
				}
				comps.Add(single);
			}
			else {
				// A destroyed ScriptableObject is only marked here, whereas Unity sends OnDisable
				// and OnDestroy to a ScriptableObject as it is destroyed.
				obj.m_Destroyed = true;
				return;
			}

			foreach (Component c in comps) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null)) StopCoroutinesOf(mb);
			}
			foreach (Component c in comps) {
				Behaviour b = c as Behaviour;
				if (!ReferenceEquals(b, null) && !b.m_Destroyed) DisableBehaviour(b);
			}
			foreach (Component c in comps) {
				if (c.m_Awoken && !c.m_Destroyed) CallMessage(c, "OnDestroy");
			}
			foreach (Component c in comps) {
				c.m_Destroyed = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null)) StopCoroutinesOf(mb);
			}
			if (!ReferenceEquals(single, null)) {
				single.m_GameObject.m_Components.Remove(single);
				return;
			}
			foreach (GameObject g in gos) {
				g.m_Destroyed = true;
				g.m_Live = false;
			}
			Transform parent = go.m_Transform.m_Parent;
			if (!ReferenceEquals(parent, null)) {
				parent.m_Children.Remove(go.m_Transform);
				go.m_Transform.m_Parent = null;
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (routine == null) {
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Routine = routine;
			c.m_MethodName = methodName;
			s_Coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void StopCoroutinesOf(MonoBehaviour owner) {
			foreach (Coroutine c in s_Coroutines) {
				if (ReferenceEquals(c.m_Owner, owner)) c.m_Stopped = true;
			}
		}
	}
}
