// Stand-in for the Unity engine: Object, the base of every engine object, with Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] private string _name = "";
        [NonSerialized] internal bool destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        internal static bool IsAlive(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return IsAlive(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = IsAlive(x), yAlive = IsAlive(y);
            if (!xAlive || !yAlive)
                return xAlive == yAlive;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            return o == this || (other == null && !IsAlive(this));
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            // Only the short type name follows the name here, while Unity's ToString gives the
            // namespace-qualified type name, as in "Cube (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            return Clone(original, source.transform.position, source.transform.rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj))
                Engine.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsAlive(obj))
                Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (go is T)
                    found.Add(go as T);
                foreach (Component c in go.components)
                    if (c is T && IsAlive(c))
                        found.Add(c as T);
            }
            return found.ToArray();
        }

        #region Cloning

        private static T Clone<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            using (Engine.Defer())
            {
                copy = CloneTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component)
                        CopyFields(pair.Key, pair.Value, map);
                copy.name = source.name + "(Clone)";
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelf;
            foreach (Component c in source.components)
            {
                Component cc = c is Transform ? copy.transform : copy.AddComponent(c.GetType());
                if (c is RectTransform && !(copy.transform is RectTransform))
                    cc = copy.AddComponent(c.GetType());
                map[c] = cc;
            }
            Transform t = source.transform, ct = copy.transform;
            ct.localPosition = t.localPosition;
            ct.localRotation = t.localRotation;
            ct.localScale = t.localScale;
            foreach (Transform child in t.children)
                CloneTree(child.gameObject, map).transform.SetParent(ct, false);
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields of user types are skipped here even when marked
                    // SerializeField, and Unity's Instantiate copies those. Public fields are
                    // copied whatever their type, but Unity leaves fields of non-serializable
                    // types at the value the new object starts with.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || (!f.IsPublic && !engineType))
                        continue;
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            }
        }

        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if ((object)o != null)
                return map.ContainsKey(o) ? map[o] : o;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(MapValue(array.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(MapValue(item, map));
                return copy;
            }
            if (value != null && value.GetType().IsDefined(typeof(SerializableAttribute), false) && value.GetType().IsClass && value.GetType().Assembly != typeof(object).Assembly)
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        #endregion
    }
}
