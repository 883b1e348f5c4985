// Part of the headless stand-in for the Unity engine: the host-facing frame loop, scenes, prefabs and the messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public string name;
        public int buildIndex;
        public bool isLoaded = true;

        public SceneData(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }
    }

    internal sealed class InvokeEntry
    {
        public MonoBehaviour owner;
        public string method;
        public float due;
        public float repeat;
        public int frame;
    }

    internal sealed class SceneLoad
    {
        public AsyncOperation op;
        public int index;
        public bool additive;
    }

    // Not Unity API: what the host calls to drive the stand-in (frames, scenes, prefabs, reset).
    public static class Engine
    {
        private enum Phase
        {
            FixedUpdate,
            Update,
            EndOfFrame
        }

        private const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> timedDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly List<SceneLoad> asyncLoads = new List<SceneLoad>();
        private static int pendingLoad = -1;
        private static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<string, KeyValuePair<string, Action<GameObject>>> prefabs = new Dictionary<string, KeyValuePair<string, Action<GameObject>>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static SceneData activeScene;
        internal static SceneData ddolScene;
        internal static SceneData buildScene;
        internal static int deferDepth;
        internal static bool assetMode;
        private static int endOfFrameCount;

        static Engine()
        {
            ResetScenes();
        }

        internal static SceneData CurrentScene
        {
            get { return buildScene ?? activeScene; }
        }

        private static void ResetScenes()
        {
            loadedScenes.Clear();
            activeScene = new SceneData("Untitled", -1);
            loadedScenes.Add(activeScene);
            ddolScene = new SceneData("DontDestroyOnLoad", -1);
        }

        // Forgets everything (objects are dropped without messages) and restores every engine class to its start.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                Kill(go);
            }
            foreach (GameObject go in templates.Values)
            {
                go.m_Destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            timedDestroy.Clear();
            asyncLoads.Clear();
            pendingLoad = -1;
            scenes.Clear();
            prefabs.Clear();
            templates.Clear();
            ResetScenes();
            buildScene = null;
            deferDepth = 0;
            assetMode = false;
            endOfFrameCount = 0;
            Time.Reset();
            Input.Reset();
            // Random is reseeded with the same value on every Reset, so runs repeat, whereas Unity
            // seeds it differently on each launch.
            Random.InitState(12345);
            Application.Reset();
            Handheld.Reset();
            Debug.errors.Clear();
            Resources.Reset();
            EventSystem.current = null;
            PlayerPrefs.Load();
        }

        /// <summary>
        /// FixedUpdate runs exactly once per Frame whatever deltaTime is, whereas Unity runs it
        /// zero or more times a frame to keep a fixed timestep; coroutines waiting on
        /// WaitForFixedUpdate follow the same once-a-frame beat.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            RunStarts();
            CallAll("FixedUpdate");
            RunCoroutines(Phase.FixedUpdate);
            CallAll("Update");
            RunCoroutines(Phase.Update);
            RunInvokes();
            RunAsyncLoads();
            CallAll("LateUpdate");
            endOfFrameCount++;
            RunCoroutines(Phase.EndOfFrame);
            RunPendingLoad();
            RunDestroys();
            Input.EndFrame();
        }

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                Frame(deltaTime);
            }
        }

        public static void RunFor(float seconds, float deltaTime = 1f / 60f)
        {
            Frames((int)Math.Ceiling(seconds / deltaTime - 1e-4), deltaTime);
        }

        // The live root objects of the loaded scenes (DontDestroyOnLoad ones included), active or not, in creation order.
        public static GameObject[] RootObjects()
        {
            return objects.FindAll(go => !go.m_Destroyed && go.transform.m_Parent == null).ToArray();
        }

        public static void SendApplicationFocus(bool focus)
        {
            SendToAll("OnApplicationFocus", focus);
        }

        public static void SendApplicationPause(bool pause)
        {
            SendToAll("OnApplicationPause", pause);
        }

        // Scenes: the build index is the order of registration.
        public static void RegisterScene(string name, Action build)
        {
            int i = SceneIndex(name);
            if (i >= 0)
            {
                scenes[i] = new KeyValuePair<string, Action>(scenes[i].Key, build);
            }
            else
            {
                scenes.Add(new KeyValuePair<string, Action>(name, build));
            }
        }

        // Prefabs: the template is built on first Resources.Load of the path.
        public static void RegisterPrefab(string path, Action<GameObject> build)
        {
            prefabs[path] = new KeyValuePair<string, Action<GameObject>>(path, build);
            templates.Remove(path);
        }

        internal static int SceneIndex(string name)
        {
            return scenes.FindIndex(s => string.Equals(s.Key, name, StringComparison.OrdinalIgnoreCase));
        }

        internal static int sceneCountInBuild
        {
            get { return scenes.Count; }
        }

        internal static string SceneName(int index)
        {
            return index >= 0 && index < scenes.Count ? scenes[index].Key : null;
        }

        private static bool CheckScene(int index, string name)
        {
            if (index >= 0 && index < scenes.Count)
            {
                return true;
            }
            Debug.LogError(name != null
                ? "Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."
                : "Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        internal static void LoadScene(string name, bool additive)
        {
            LoadScene(SceneIndex(name), name, additive);
        }

        // As in Unity, a single load completes at the end of the frame; a newer single load
        // requested before then takes its place.
        internal static void LoadScene(int index, string name, bool additive)
        {
            if (CheckScene(index, name))
            {
                if (additive)
                {
                    // An additive load builds its scene at once here, while Unity's LoadScene
                    // completes additive loads in the next frame as well.
                    LoadSceneNow(index, true);
                }
                else
                {
                    pendingLoad = index;
                }
            }
        }

        private static void RunPendingLoad()
        {
            int index = pendingLoad;
            pendingLoad = -1;
            if (index >= 0)
            {
                LoadSceneNow(index, false);
            }
        }

        internal static AsyncOperation LoadSceneAsync(int index, string name, bool additive)
        {
            if (!CheckScene(index, name))
            {
                return null;
            }
            if (!additive)
            {
                pendingLoad = -1;
            }
            AsyncOperation op = new AsyncOperation();
            asyncLoads.Add(new SceneLoad { op = op, index = index, additive = additive });
            return op;
        }

        private static void LoadSceneNow(int index, bool additive)
        {
            string name = scenes[index].Key;
            if (!additive)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (!go.m_Destroyed && go.transform.m_Parent == null && go.m_Scene != ddolScene)
                    {
                        DestroyGameObject(go);
                    }
                }
                foreach (SceneData s in loadedScenes)
                {
                    s.isLoaded = false;
                }
                loadedScenes.Clear();
            }
            SceneData scene = new SceneData(name, index);
            loadedScenes.Add(scene);
            if (!additive)
            {
                activeScene = scene;
                Application.loadedLevelName = name;
                Application.loadedLevel = index;
                Time.levelLoadTime = Time.time;
            }
            SceneData prevScene = buildScene;
            bool prevAsset = assetMode;
            buildScene = scene;
            assetMode = false;
            deferDepth++;
            try
            {
                scenes[index].Value?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                deferDepth--;
                buildScene = prevScene;
                assetMode = prevAsset;
            }
            if (deferDepth == 0)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (go.transform.m_Parent == null)
                    {
                        Activate(go);
                    }
                }
            }
            if (!additive)
            {
                SendToAll("OnLevelWasLoaded", index);
            }
        }

        internal static GameObject GetTemplate(string path)
        {
            if (templates.TryGetValue(path, out GameObject t) && !t.m_Destroyed)
            {
                return t;
            }
            if (!prefabs.TryGetValue(path, out KeyValuePair<string, Action<GameObject>> prefab))
            {
                return null;
            }
            bool prev = assetMode;
            assetMode = true;
            try
            {
                t = new GameObject(prefab.Key.Substring(prefab.Key.LastIndexOf('/') + 1));
                templates[path] = t;
                prefab.Value(t);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                assetMode = prev;
            }
            return t;
        }

        // Messages, looked up by name on the runtime type, walking up to the first declaration.
        internal static MethodInfo FindMethod(Type type, string name, Type[] args)
        {
            (Type, string, int) key = (type, name, args.Length);
            if (methodCache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Methods))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && ParamsMatch(m, args))
                    {
                        found = m;
                        break;
                    }
                }
            }
            methodCache[key] = found;
            return found;
        }

        private static bool ParamsMatch(MethodInfo m, Type[] args)
        {
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length != args.Length)
            {
                return false;
            }
            for (int i = 0; i < ps.Length; i++)
            {
                if (ps[i].ParameterType != args[i])
                {
                    return false;
                }
            }
            return true;
        }

        internal static void Send(Behaviour b, string name, params object[] args)
        {
            Type[] types = args.Length == 0 ? Type.EmptyTypes : Array.ConvertAll(args, a => a.GetType());
            MethodInfo m = FindMethod(b.GetType(), name, types);
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args.Length == 0 ? null : args, null);
                // Any message whose method returns IEnumerator becomes a coroutine here, Awake and
                // Update included, while Unity allows this only for some messages such as Start.
                if (result is IEnumerator routine && b is MonoBehaviour mb)
                {
                    StartCoroutine(mb, routine, null);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void SendToAll(string name, object arg)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.m_Destroyed && b.m_Awoken && b.gameObject.activeInHierarchy)
                {
                    Send(b, name, arg);
                }
            }
        }

        private static void CallAll(string name)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.m_Destroyed && b.m_Started && b.m_Enabled && b.gameObject.activeInHierarchy)
                {
                    Send(b, name);
                }
            }
        }

        private static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                MonoBehaviour[] list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour b in list)
                {
                    if (!b.m_Started && !b.m_Destroyed && b.m_Enabled && b.gameObject.activeInHierarchy)
                    {
                        b.m_Started = true;
                        Send(b, "Start");
                    }
                }
            }
        }

        // Awake once, then OnEnable if enabled and still active; queues Start.
        internal static void Wake(Behaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            if (b.m_Destroyed || !b.m_Enabled || b.m_OnEnableSent || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            b.m_OnEnableSent = true;
            Send(b, "OnEnable");
            if (b is MonoBehaviour mb && !mb.m_Started && !pendingStart.Contains(mb))
            {
                pendingStart.Add(mb);
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (!active)
            {
                Deactivate(go);
            }
            else if (deferDepth == 0)
            {
                Activate(go);
            }
        }

        internal static void Activate(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && !b.m_Destroyed)
                {
                    Wake(b);
                    if (!go.activeInHierarchy)
                    {
                        return;
                    }
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && b.m_OnEnableSent)
                {
                    b.m_OnEnableSent = false;
                    Send(b, "OnDisable");
                }
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        // Destroying.
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (t <= 0f)
            {
                pendingDestroy.Add(obj);
            }
            else
            {
                timedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        private static void RunDestroys()
        {
            Object[] list = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in list)
            {
                DestroyNow(o);
            }
            foreach (KeyValuePair<Object, float> pair in timedDestroy.ToArray())
            {
                if (Time.time >= pair.Value)
                {
                    timedDestroy.Remove(pair);
                    DestroyNow(pair.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && !c.gameObject.m_IsAsset)
                {
                    if (b.m_OnEnableSent)
                    {
                        b.m_OnEnableSent = false;
                        Send(b, "OnDisable");
                    }
                    if (b.m_Awoken)
                    {
                        Send(b, "OnDestroy");
                    }
                }
                c.gameObject.m_Components.Remove(c);
                KillComponent(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (!go.m_IsAsset)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                SendDestroy(go);
            }
            Kill(go);
            if (go.transform.m_Parent != null)
            {
                go.transform.m_Parent.m_Children.Remove(go.transform);
            }
        }

        private static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed)
                {
                    Send(b, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                SendDestroy(child.gameObject);
            }
        }

        private static void Kill(GameObject go)
        {
            go.m_Destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.m_Components)
            {
                KillComponent(c);
            }
            foreach (Transform child in go.transform.m_Children)
            {
                Kill(child.gameObject);
            }
        }

        private static void KillComponent(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                pendingStart.Remove(mb);
                StopCoroutines(mb);
                invokes.RemoveAll(i => i.owner == (object)mb);
            }
        }

        internal static void MarkDontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!Object.IsNull(go) && !go.m_IsAsset)
            {
                // Unity's DontDestroyOnLoad acts only on root objects and warns otherwise; here a
                // child's whole root hierarchy is moved to the DontDestroyOnLoad scene.
                go.transform.root.SetScene(ddolScene);
            }
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.m_Components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        // Invokes.
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, repeat = repeat, frame = Time.frameCount });
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || Time.frameCount <= i.frame || Time.time < i.due)
                {
                    continue;
                }
                if (i.repeat < 0f)
                {
                    invokes.Remove(i);
                }
                else
                {
                    i.due += i.repeat;
                }
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, Type.EmptyTypes);
                if (m == null)
                {
                    invokes.Remove(i);
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                    continue;
                }
                try
                {
                    m.Invoke(i.owner, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Coroutines.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started because the routine is null.");
                return null;
            }
            if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner)
                {
                    c.done = true;
                }
            }
        }

        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    return;
                }
                IEnumerator e = co.stack.Peek();
                bool moved;
                try
                {
                    moved = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingFor = y;
                co.waitFrame = Time.frameCount;
                co.waitEndOfFrame = endOfFrameCount;
                if (y is WaitForSeconds w)
                {
                    co.waitUntil = Time.time + w.m_Seconds;
                }
                return;
            }
        }

        private static bool Ready(Coroutine co, Phase phase)
        {
            object w = co.waitingFor;
            if (phase == Phase.FixedUpdate)
            {
                return w is WaitForFixedUpdate && Time.frameCount > co.waitFrame;
            }
            if (phase == Phase.EndOfFrame)
            {
                return w is WaitForEndOfFrame && endOfFrameCount > co.waitEndOfFrame;
            }
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame)
            {
                return false;
            }
            if (w is Coroutine c)
            {
                return c.done;
            }
            if (w is AsyncOperation op)
            {
                return op.isDone;
            }
            if (Time.frameCount <= co.waitFrame)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= co.waitUntil;
            }
            if (w is CustomYieldInstruction custom)
            {
                try
                {
                    return !custom.keepWaiting;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return false;
                }
            }
            return true;
        }

        private static void RunCoroutines(Phase phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.m_Destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co, phase))
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        // Asynchronous scene loads: progress rises by 0.3 a frame up to 0.9, then the scene is built.
        private static void RunAsyncLoads()
        {
            foreach (SceneLoad load in asyncLoads.ToArray())
            {
                if (load.op.progress < 0.9f)
                {
                    load.op.m_Steps++;
                    load.op.progress = Math.Min(0.9f, 0.3f * load.op.m_Steps);
                }
                else if (load.op.allowSceneActivation)
                {
                    asyncLoads.Remove(load);
                    LoadSceneNow(load.index, load.additive);
                    load.op.Complete();
                }
            }
        }
    }
}
