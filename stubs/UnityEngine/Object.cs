// Stand-in for the Unity engine's UnityEngine.Object: Unity cannot run on these machines.
// Instantiate copies a GameObject with its children and components (references inside the
// copy point into the copy), Destroy takes effect at the end of the frame, and a destroyed
// object compares equal to null, as the engine's objects do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;
        static int nextId;
        readonly int id = ++nextId;

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;
        /// <summary>
        /// This prints the short type name, as in "Cube (GameObject)", unlike Unity, which prints
        /// the full one, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        #region Instantiate
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => (T)Clone(original, parent, instantiateInWorldSpace, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Clone(original, parent, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original is Component c ? c.gameObject : original as GameObject;
            if (sourceGo == null)
            {
                // A ScriptableObject or another asset: a plain member-wise copy.
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            Engine.SuspendLifecycle();
            try
            {
                clone = CloneHierarchy(sourceGo, map);
                foreach (var pair in map)
                {
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
                }
                clone.name = sourceGo.name + "(Clone)";
                Transform t = clone.transform;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                    if (worldSpace)
                    {
                        t.position = sourceGo.transform.position;
                        t.rotation = sourceGo.transform.rotation;
                    }
                }
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
            }
            finally
            {
                Engine.ResumeLifecycle();
            }
            return original is Component component ? (Object)map[component] : clone;
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelfValue = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            ((RectTransform)copy.transform).sizeDelta = ((RectTransform)source.transform).sizeDelta;
            foreach (Component component in source.components)
            {
                if (component is Transform) continue;
                map[component] = copy.AddComponent(component.GetType());
            }
            foreach (Transform child in source.transform)
            {
                CloneHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// Copies what the engine would serialize: public and [SerializeField] fields, with lists,
        /// arrays and [Serializable] classes copied by value, and references into the copied
        /// hierarchy pointed at their copies.
        /// </summary>
        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type type = from.GetType(); !IsEngineBase(type); type = type.BaseType)
            {
                // The engine's own components keep all their state; the game's keep what it serializes.
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engineType && !Serialized(f)) continue;
                    object original = f.GetValue(from);
                    object value = CopyValue(original, map, 0);
                    if (value == NotSerialized)
                    {
                        if (!engineType) continue;
                        value = original;
                    }
                    f.SetValue(to, value);
                }
            }
        }

        static bool IsEngineBase(Type t) => t == null || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) return false;
            // Public readonly fields are copied here, unlike Unity, which does not serialize them.
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static readonly object NotSerialized = new object();

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            // Listeners added at run time are not copied, as in the engine.
            if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType());
            Type t = value.GetType();
            if (t.IsValueType || value is string || depth > 8) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            // Only [Serializable] classes outside any namespace are copied, unlike Unity, which
            // copies them in any namespace. Others stay at the clone's own value as a direct field
            // and are shared with the original inside a list, array or class.
            if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsValueType && !(value is Delegate) && t.Namespace == null)
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    object fieldValue = Serialized(f) ? CopyValue(f.GetValue(value), map, depth + 1) : NotSerialized;
                    f.SetValue(copy, fieldValue != NotSerialized ? fieldValue : f.GetValue(value));
                }
                return copy;
            }
            // The engine keeps no other kind of value (dictionaries, sets, delegates) in a copy.
            return depth == 0 ? NotSerialized : value;
        }
        #endregion

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            // A child object here marks its root as persistent, unlike Unity, which warns that
            // this works only for root objects.
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in FindObjectsOfType<T>()) return found;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) result.Add(g);
                foreach (Component c in go.components)
                {
                    if (c is T t && (!(c is Behaviour b) || b.enabled)) result.Add(t);
                }
            }
            return result.ToArray();
        }
    }
}
