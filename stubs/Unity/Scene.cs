// Stand-in for Unity's scene objects (UnityEngine): objects, game objects, components, transforms
// and the player loop's messages. Written from the project's calls, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only five of Unity's flags are declared here, and DontSave and HideAndDontSave carry other
    /// values than Unity's. Code that stores these flags as raw numbers will not match Unity.
    /// </summary>
    [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
    public enum Space { World, Self }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    public class Object
    {
        static int nextId = 1;
        internal int id = nextId++;
        internal bool destroyed;
        string _name = "";
        public HideFlags hideFlags;
        public virtual string name { get { return _name; } set { _name = value; } }
        public int GetInstanceID() { return id; }
        /// <summary>
        /// Unlike Unity, which prints the type's full name with its namespace (as in "Cube
        /// (UnityEngine.GameObject)"), this stub prints only the short type name.
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }
        /// <summary>
        /// Unity's Equals uses the same destroyed-means-null comparison as ==. Here Equals compares
        /// references only, so a destroyed object gives false for Equals(null) even though == null
        /// gives true.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return id; }

        /// <summary>Deferred to the end of the frame (or of the host's command).</summary>
        public static void Destroy(Object obj) { if (Alive(obj)) SceneRegistry.pendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) { SceneRegistry.DestroyNow(obj); }
        /// <summary>
        /// The allowAssets argument is ignored, so assets are destroyed either way. Unity refuses
        /// to destroy an asset unless allowAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowAssets) { SceneRegistry.DestroyNow(obj); }

        /// <summary>
        /// Unity can also clone a ScriptableObject. Here any original that is not a GameObject is
        /// cast to Component, so cloning a ScriptableObject throws.
        /// </summary>
        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, true); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = SceneRegistry.SceneObjects(type, false).ToList();
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return SceneRegistry.SceneObjects(type, false).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;
        public int layer;
        public bool isStatic;
        /// <summary>
        /// A plain field that accepts any string. Unity's tag setter throws for a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            isAsset = SceneRegistry.creatingAsset;
            SceneRegistry.gameObjects.Add(this);
            components.Add(new Transform { gameObjectRef = this });
            foreach (Type t in types) AddComponent(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// Unity sends OnEnable when an object is activated and OnDisable when it is deactivated.
        /// This stub sends neither and only calls Awake on behaviours that have not been woken yet.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) SceneRegistry.WakeTree(this);
        }
        public bool CompareTag(string t) { return tag == t; }

        public Component AddComponent(Type type)
        {
            if (type == null) return null;
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObjectRef = this;
            Serializer.InitFields(c, 0);
            components.Add(c);
            SceneRegistry.OnAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string typeName) { return AddComponent(SceneRegistry.FindType(typeName)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => Alive(c) && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(string typeName) { Type t = SceneRegistry.FindType(typeName); return t == null ? null : GetComponent(t); }
        public Component[] GetComponents(Type type) { return components.Where(c => Alive(c) && type.IsInstanceOfType(c)).ToArray(); }
        public T[] GetComponents<T>() where T : Component { return components.OfType<T>().Where(c => Alive(c)).ToArray(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return SceneRegistry.Tree(this, includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
        public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public static GameObject Find(string name)
        {
            return SceneRegistry.gameObjects.FirstOrDefault(g => Alive(g) && !g.isAsset && g.activeInHierarchy && (g.name == name || TransformPath(g) == name.TrimStart('/')));
        }
        static string TransformPath(GameObject g) { return g.transform.parent == null ? g.name : TransformPath(g.transform.parent.gameObject) + "/" + g.name; }
    }

    public class Component : Object
    {
        internal GameObject gameObjectRef;
        public GameObject gameObject { get { return gameObjectRef; } }
        public Transform transform { get { return gameObjectRef.transform; } }
        public override string name { get { return gameObjectRef.name; } set { gameObjectRef.name = value; } }
        public string tag { get { return gameObjectRef.tag; } set { gameObjectRef.tag = value; } }
        public bool CompareTag(string t) { return gameObjectRef.tag == t; }
        public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return gameObjectRef.GetComponent<T>(); }
        public Component GetComponent(string typeName) { return gameObjectRef.GetComponent(typeName); }
        public T[] GetComponents<T>() where T : Component { return gameObjectRef.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return gameObjectRef.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// In Unity, enabled is a property, and changing it sends OnEnable or OnDisable. Here it is
        /// a field, so changing it sends nothing.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Invocation> invokes = new List<Invocation>();
        internal class Invocation { public string method; public float time; public float repeat = -1; }

        public void Invoke(string method, float delay) { invokes.Add(new Invocation { method = method, time = Time.time + delay }); }
        public void InvokeRepeating(string method, float delay, float rate) { invokes.Add(new Invocation { method = method, time = Time.time + delay, repeat = rate }); }
        public bool IsInvoking(string method) { return invokes.Any(i => i.method == method); }
    }

    public class ScriptableObject : Object
    {
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;
        Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (p != null && gameObject.isAsset != p.gameObject.isAsset) SceneRegistry.MarkAsset(gameObject, p.gameObject.isAsset);
        }
        internal void DetachRaw() { if (_parent != null) _parent.children.Remove(this); _parent = null; }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }
        public void Translate(Vector3 v) { Translate(v, Space.Self); }
        public void Translate(Vector3 v, Space space) { position += space == Space.Self ? rotation * v : v; }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 target)
        {
            Vector3 d = target - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d);
        }
    }

    /// <summary>Calls the player loop's messages (Awake, Start, Update, ...) by name.</summary>
    public static class Messages
    {
        public static bool Call(object target, string method, params object[] args)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
                if (m != null)
                {
                    try { m.Invoke(target, args); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>Every live object of the stand-in: the open scene and the in-memory assets.</summary>
    public static class SceneRegistry
    {
        internal static List<GameObject> gameObjects = new List<GameObject>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static bool creatingAsset;

        public static IEnumerable<GameObject> Roots { get { return gameObjects.Where(g => Object.Alive(g) && !g.isAsset && g.transform.parent == null).ToList(); } }

        internal static IEnumerable<GameObject> Tree(GameObject g, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) yield break;
            yield return g;
            foreach (Transform c in g.transform.children.ToList())
                foreach (var d in Tree(c.gameObject, includeInactive)) yield return d;
        }

        internal static IEnumerable<Object> SceneObjects(Type type, bool includeInactive)
        {
            foreach (GameObject root in Roots)
                foreach (GameObject g in Tree(root, includeInactive))
                {
                    if (type.IsInstanceOfType(g)) yield return g;
                    foreach (Component c in g.components.ToList())
                        if (Object.Alive(c) && type.IsInstanceOfType(c)) yield return c;
                }
        }

        internal static void MarkAsset(GameObject g, bool asset)
        {
            foreach (GameObject d in Tree(g, true)) d.isAsset = asset;
        }

        /// <summary>Types of the stand-in and of every assembly built against it, loading the
        /// ones they reference.</summary>
        public static IEnumerable<Type> Types()
        {
            string me = typeof(Object).Assembly.GetName().Name;
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            var result = new List<Type>();
            while (queue.Count > 0)
            {
                Assembly a = queue.Dequeue();
                if (!seen.Add(a.FullName)) continue;
                var refs = a.GetReferencedAssemblies();
                if (a.GetName().Name != me && !refs.Any(r => r.Name == me)) continue;
                foreach (AssemblyName r in refs)
                    if (!seen.Contains(r.FullName)) { try { queue.Enqueue(Assembly.Load(r)); } catch (Exception) { } }
                try { result.AddRange(a.GetTypes()); } catch (ReflectionTypeLoadException e) { result.AddRange(e.Types.Where(t => t != null)); }
            }
            return result;
        }

        public static Type FindType(string name)
        {
            return Types().FirstOrDefault(x => x.Name == name || x.FullName == name);
        }

        internal static void OnAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && Application.isPlaying && !c.gameObject.isAsset && c.gameObject.activeInHierarchy)
            {
                mb.awoken = true;
                Messages.Call(mb, "Awake");
                Messages.Call(mb, "OnEnable");
            }
        }

        internal static void WakeTree(GameObject g)
        {
            if (!Application.isPlaying || g.isAsset || !g.activeInHierarchy) return;
            foreach (MonoBehaviour mb in g.GetComponentsInChildren<MonoBehaviour>())
                if (!mb.awoken) { mb.awoken = true; Messages.Call(mb, "Awake"); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            GameObject g = obj as GameObject;
            if (g != null)
            {
                foreach (Transform c in g.transform.children.ToList()) DestroyNow(c.gameObject);
                // Unity sends OnDisable before OnDestroy to active, enabled behaviours. This stub
                // sends only OnDestroy.
                foreach (Component c in g.components.ToList()) { if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Messages.Call(c, "OnDestroy"); c.destroyed = true; }
                g.transform.DetachRaw();
                g.destroyed = true;
                gameObjects.Remove(g);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                // Unity refuses to destroy a Transform component and logs an error. Here,
                // destroying the Transform destroys its whole game object instead.
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                if (comp is MonoBehaviour && ((MonoBehaviour)comp).awoken) Messages.Call(comp, "OnDestroy");
                comp.gameObject.components.Remove(comp);
            }
            obj.destroyed = true;
        }

        /// <summary>Carries out the Destroy calls of this frame.</summary>
        public static void FlushDestroys()
        {
            var list = pendingDestroy.ToList();
            pendingDestroy.Clear();
            foreach (Object o in list) DestroyNow(o);
        }

        /// <summary>Empties the open scene (assets stay).</summary>
        public static void ClearScene()
        {
            foreach (GameObject g in Roots) DestroyNow(g);
            pendingDestroy.Clear();
        }
    }

    /// <summary>Fills serialized fields as Unity's serializer leaves them: no null strings, lists,
    /// arrays or serializable class instances.</summary>
    public static class Serializer
    {
        public static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            if (f.DeclaringType == typeof(Object) || f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(MonoBehaviour)) return false;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        public static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !(t.IsGenericType);
        }

        public static void InitFields(object o, int depth)
        {
            if (depth > 6) return;
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly && o is Object) continue;
                Type t = f.FieldType;
                object v = f.GetValue(o);
                if (t == typeof(string) && v == null) f.SetValue(o, "");
                else if (t.IsArray && v == null && t.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && v == null) f.SetValue(o, Activator.CreateInstance(t));
                else if (IsSerializableClass(t))
                {
                    if (v == null) { v = Cloner.New(t); f.SetValue(o, v); }
                    InitFields(v, depth + 1);
                }
            }
        }
    }

    /// <summary>Deep copies of object trees, with references inside the copied tree pointing into
    /// the copy.</summary>
    public static class Cloner
    {
        internal static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        public static Object Instantiate(Object original, bool addClone)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            bool prev = SceneRegistry.creatingAsset;
            SceneRegistry.creatingAsset = false;
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(src, null, map);
            SceneRegistry.creatingAsset = prev;
            copy.transform.localPosition = src.transform.position;
            copy.transform.localRotation = src.transform.rotation;
            if (addClone) copy.name = src.name + "(Clone)";
            // Unity calls both Awake and OnEnable on an active clone. WakeTree calls only Awake.
            if (Application.isPlaying) SceneRegistry.WakeTree(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        /// <summary>Copies src's tree; with into set, src's content replaces into's, which keeps its
        /// identity.</summary>
        public static GameObject CopyTree(GameObject src, GameObject into, Dictionary<object, object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = Shell(src, into, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            return root;
        }

        static GameObject Shell(GameObject src, GameObject into, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = into;
            if (g == null) g = new GameObject(src.name);
            else
            {
                foreach (Transform c in g.transform.children.ToList()) SceneRegistry.DestroyNow(c.gameObject);
                foreach (Component c in g.components.Skip(1).ToList()) { c.destroyed = true; g.components.Remove(c); }
                g.name = src.name;
            }
            g.active = src.active; g.layer = src.layer; g.tag = src.tag; g.isStatic = src.isStatic; g.hideFlags = src.hideFlags;
            map[src] = g; map[src.transform] = g.transform;
            Transform t = g.transform;
            t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
            foreach (Component c in src.components.Skip(1))
            {
                if (!Object.Alive(c)) continue;
                Component n = (Component)New(c.GetType());
                n.gameObjectRef = g;
                g.components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in src.transform.children.ToList())
            {
                GameObject cg = Shell(child.gameObject, null, map, pairs);
                cg.transform.SetParent(t, false);
            }
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Serializer.Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        public static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            Object uo = v as Object;
            if (uo != null) { object m; return map != null && map.TryGetValue(uo, out m) ? m : uo; }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (depth > 8) return v;
            if (t.IsArray)
            {
                Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return b;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList a = (IList)v, b = (IList)Activator.CreateInstance(t);
                foreach (object e in a) b.Add(CopyValue(e, map, depth + 1));
                return b;
            }
            if (Serializer.IsSerializableClass(t))
            {
                object n = New(t);
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
    }
}
