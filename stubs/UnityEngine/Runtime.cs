// Stand-in for the Unity engine's player loop, which can't be had here. The host (the player
// stand-in, or a test) registers the scene loader and runs the frames in game time with Step:
// Awake once when an object is first active, Start before its first Update, Update for active
// objects, coroutines after the updates, then the destroys and the level load of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Runtime
    {
        /// <summary>Builds the objects of scene n; Application.LoadLevel calls it.</summary>
        public static Action<int> SceneLoader;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<Object> doomed = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static int? pendingLevel;
        private static bool loading;
        private static int frame;

        private class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public float WakeTime;
            public int WakeFrame;
            public bool Done;
        }

        /// <summary>Runs one frame that lasts deltaTime seconds of game time.</summary>
        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            for (var any = true; any;)
            {
                any = false;
                foreach (var b in behaviours.ToList().Where(b => Runs(b) && !b.started))
                {
                    b.started = any = true;
                    Invoke(b, "Start");
                }
            }
            // Update is the one per-frame message here; Unity also sends FixedUpdate and
            // LateUpdate.
            foreach (var b in behaviours.ToList().Where(b => b.started && Runs(b)))
                Invoke(b, "Update");

            foreach (var r in routines.ToList().Where(r => !r.Done))
            {
                if (!Runs(r.Owner))
                    r.Done = true;
                else if (frame >= r.WakeFrame && Time.time >= r.WakeTime)
                    Resume(r);
            }
            routines.RemoveAll(r => r.Done);

            DestroyDoomed();
            if (pendingLevel != null)
                Load(pendingLevel.Value);
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.gameObject.activeInHierarchy;
        }

        private static void Load(int level)
        {
            pendingLevel = null;
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.persistent).ToList())
                DestroyNow(go);
            DestroyDoomed();

            loading = true;
            SceneLoader(level);
            loading = false;
            foreach (var go in objects.ToList())
                Awaken(go);
        }

        internal static void Awaken(GameObject go)
        {
            if (loading || !go.activeInHierarchy)
                return;
            foreach (var b in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                Invoke(b, "Awake");
            }
        }

        /// <summary>Calls a script's message method (Awake, Start, OnMouseDown...) if it has one.</summary>
        internal static void Invoke(MonoBehaviour b, string name)
        {
            var key = b.GetType().FullName + "." + name;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                // The script's exception leaves Step and stops the rest of the frame, unlike
                // Unity, which logs it and carries on with the other scripts.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { Owner = owner, Body = body };
            routines.Add(routine);
            Resume(routine);
        }

        private static void Resume(Routine r)
        {
            if (!r.Body.MoveNext())
            {
                r.Done = true;
                return;
            }
            var wait = r.Body.Current as WaitForSeconds;
            r.WakeFrame = frame + 1;
            r.WakeTime = Time.time + (wait == null ? 0f : wait.seconds);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var r in routines.Where(r => r.Owner == owner))
                r.Done = true;
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null)
                doomed.Add(obj);
        }

        private static void DestroyDoomed()
        {
            while (doomed.Count > 0)
            {
                var obj = doomed[0];
                doomed.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            var go = obj as GameObject;
            if (go == null)
            {
                var component = (Component)obj;
                Unload(component);
                component.gameObject.components.Remove(component);
                return;
            }
            foreach (var child in go.transform.children.ToList())
                DestroyNow(child.gameObject);
            foreach (var component in go.components.ToList())
                Unload(component);
            go.transform.SetParent(null, false);
            objects.Remove(go);
            go.destroyed = true;
        }

        private static void Unload(Component component)
        {
            var b = component as MonoBehaviour;
            if (b != null)
            {
                behaviours.Remove(b);
                // Only OnDestroy is sent; Unity first sends OnDisable to a script that is enabled.
                if (b.awoken)
                    Invoke(b, "OnDestroy");
            }
            component.destroyed = true;
        }

        /// <summary>
        /// Instantiate: copies the object with everything under it and the serialized fields of its
        /// scripts (public and [SerializeField] ones). References to objects inside the original
        /// point at their copies; fields that Unity doesn't serialize keep their fresh values.
        /// </summary>
        internal static Object Clone(Object original, Vector3? position)
        {
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? ((Component)original).gameObject;
            // Every copy keeps its source's name; Unity adds "(Clone)" to the name of the copied
            // root object.
            var copy = CloneTree(source, map);
            if (position != null)
                copy.transform.position = position.Value;
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), typeof(Component), map);
            foreach (var go in copy.Tree())
                Awaken(go);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var rect = source.transform as RectTransform;
            var copy = rect != null ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            if (rect != null)
                ((RectTransform)copy.transform).sizeDelta = rect.sizeDelta;
            foreach (var component in source.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                copy.Attach(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static void CopyFields(object from, object to, Type type, Type stop, Dictionary<Object, Object> map)
        {
            for (var t = type; t != stop && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsInitOnly && !field.IsNotSerialized;
                    object value;
                    if (serialized && TryCopy(field.GetValue(from), field.FieldType, map, out value))
                        field.SetValue(to, value);
                }
            }
        }

        /// <summary>False for what Unity doesn't serialize: delegates, interfaces, plain classes.</summary>
        private static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object mapped;
                if (value != null && map.TryGetValue((Object)value, out mapped))
                    copy = mapped;
                return true;
            }
            if (type.IsValueType || type == typeof(string))
                return true;
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                object element;
                if (!TryCopy(null, elementType, map, out element))
                    return false;
                if (value == null)
                    return true;
                var items = ((IEnumerable)value).Cast<object>().Select(v => { object c; TryCopy(v, elementType, map, out c); return c; }).ToList();
                var array = Array.CreateInstance(elementType, items.Count);
                for (var i = 0; i < items.Count; i++)
                    array.SetValue(items[i], i);
                copy = type.IsArray ? array : Activator.CreateInstance(type, array);
                return true;
            }
            if (!type.IsClass || (type.Attributes & TypeAttributes.Serializable) == 0 || typeof(Delegate).IsAssignableFrom(type))
                return false;
            // A null field of such a class stays null in the copy; Unity's serializer doesn't keep
            // null there and gives the copy a new instance instead.
            if (value != null)
            {
                copy = Activator.CreateInstance(type);
                CopyFields(value, copy, type, typeof(object), map);
            }
            return true;
        }
    }
}
