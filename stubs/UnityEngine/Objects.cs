// Stand-in for the Unity engine's object model (UnityEngine): Object with the rule that a destroyed
// object compares equal to null, GameObject, Component, Behaviour, MonoBehaviour and Instantiate.
// Own code, written from the calls that src/ and the host make; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Gives the engine's object model with Unity's rule that a destroyed object equals null;
    /// Instantiate copies each component with MemberwiseClone and then remaps only direct Object
    /// fields and Object arrays that point into the copied tree.
    /// </summary>
    public class Object
    {
        internal bool destroyedSelf;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal virtual bool IsDestroyed { get { return destroyedSelf; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.IsDestroyed;
            bool bNull = ReferenceEquals(b, null) || b.IsDestroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>Copies the object with its children and components; fields of the copies that point
        /// into the copied tree point at the copies. The copy wakes at once.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = source.CopyTree(map);
            foreach (Object copied in map.Values)
                if (copied is Component component && !(component is Transform))
                    Remap(component, map);
            copy.name = source.name + "(Clone)";
            if (parent != null)
                copy.transform.SetParent(parent, false);
            Engine.WakePending();
            return (T)map[original];
        }

        /// <summary>
        /// Unity copies only serialized fields, but here every field is copied, private and
        /// non-serialized ones too, and a List field stays shared between original and copy with
        /// its entries not remapped.
        /// </summary>
        static void Remap(Component component, Dictionary<Object, Object> map)
        {
            for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    if (value is Object o && map.TryGetValue(o, out Object mapped))
                        field.SetValue(component, mapped);
                    else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                    {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object element && map.TryGetValue(element, out Object mappedElement))
                                copy.SetValue(mappedElement, i);
                        field.SetValue(component, copy);
                    }
                }
            }
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys at the end of this frame, or after t seconds of scaled time.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null))
                return;
            Engine.destroyQueue.Add((obj, Time.preciseTime + t));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            // The root is always marked kept, whereas Unity only warns and keeps nothing when the
            // object is not a root.
            go.transform.root.gameObject.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (go is T self)
                    return self;
                T found = go.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, template, activeFlag = true;
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            transform = componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (Type type in componentTypes)
                if (type != typeof(RectTransform) && type != typeof(Transform))
                    AddComponent(type);
            Engine.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeFlag; } }

        public bool activeInHierarchy
        {
            get { return activeFlag && !IsDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// This only sets the flag and calls no OnEnable or OnDisable, unlike Unity; a behaviour on
        /// a newly active object wakes at the next WakePending, not at once.
        /// </summary>
        public void SetActive(bool value) { activeFlag = value; }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                Engine.pending.Add(behaviour);
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            Attach(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found && !c.destroyedSelf)
                    return found;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyedSelf).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// Components on inactive children are included, while Unity skips them unless
        /// includeInactive is passed.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, found);
        }

        /// <summary>The first active object of that name.</summary>
        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        internal GameObject CopyTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.activeFlag = activeFlag;
            transform.CopyPlacementTo(copy.transform);
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component c in components)
                if (!(c is Transform) && !c.destroyedSelf)
                {
                    Component clone = c.CloneFor(copy);
                    copy.Attach(clone);
                    map[c] = clone;
                }
            foreach (Transform child in transform.children)
                child.gameObject.CopyTree(map).transform.SetParent(copy.transform, false);
            return copy;
        }

        internal void DestroyNow(bool notify)
        {
            if (destroyedSelf)
                return;
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.DestroyNow(notify);
            foreach (Component c in components.ToArray())
                c.DestroyNow(notify);
            transform.parent = null;
            destroyedSelf = true;
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        internal override bool IsDestroyed { get { return destroyedSelf || gameObject == null; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        internal virtual Component CloneFor(GameObject owner)
        {
            var clone = (Component)MemberwiseClone();
            clone.gameObject = owner;
            return clone;
        }

        internal virtual void DestroyNow(bool notify)
        {
            if (destroyedSelf)
                return;
            if (notify && this is MonoBehaviour behaviour && behaviour.awoken)
                Engine.Call(behaviour, "OnDestroy");
            destroyedSelf = true;
            if (!(this is Transform))
                gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so changing it runs no OnEnable or OnDisable, unlike Unity's
        /// property.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal double resumeAt;
        internal int lastFrame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        /// <summary>
        /// Coroutines of a deactivated object only pause and go on when it is active again, whereas
        /// Unity stops them.
        /// </summary>
        internal List<Coroutine> coroutines = new List<Coroutine>();

        internal override Component CloneFor(GameObject owner)
        {
            var clone = (MonoBehaviour)base.CloneFor(owner);
            clone.awoken = clone.started = false;
            clone.coroutines = new List<Coroutine>();
            return clone;
        }

        /// <summary>Runs the routine to its first yield now, then a step a frame (or after the seconds
        /// that it waits, in scaled time).</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal void Advance(Coroutine co)
        {
            co.lastFrame = Engine.frameCount;
            if (!co.routine.MoveNext())
            {
                coroutines.Remove(co);
                return;
            }
            // Any other yielded value, including a nested routine or coroutine, resumes on the
            // next frame, while Unity waits for a yielded coroutine to finish.
            co.resumeAt = co.routine.Current is WaitForSeconds wait ? Time.preciseTime + wait.seconds : 0;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            coroutines.RemoveAll(co => co.routine == routine);
        }

        public void StopAllCoroutines()
        {
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.preciseTime + time));
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
