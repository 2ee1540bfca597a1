// Stand-in for Unity's UnityEngine.SceneManagement: one loaded scene and no build scenes unless a host sets a count; loads complete on the next frame with nothing in them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal int index;

        public string name { get; internal set; }

        public string path
        {
            get { return name == null ? "" : "Assets/" + name + ".unity"; }
        }

        public int buildIndex
        {
            get { return index; }
        }

        public int handle
        {
            get { return index + 1; }
        }

        public bool isLoaded
        {
            get
            {
                int i = index;
                return SceneManager.loaded.Any(s => s.index == i);
            }
        }

        public int rootCount
        {
            get { return GetRootGameObjects().Length; }
        }

        public bool IsValid()
        {
            return name != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            // All tracked root objects count as the active scene's, and other loaded scenes report
            // none, whereas Unity gives each scene its own roots.
            return index == SceneManager.GetActiveScene().index ? Player.Roots().ToArray() : new GameObject[0];
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.index == index;
        }

        public override int GetHashCode()
        {
            return index;
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.index == b.index;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.index != b.index;
        }
    }

    public static class SceneManager
    {
        internal static readonly List<Scene> loaded = new List<Scene> { new Scene { index = 0, name = "Main" } };

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;

        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCountInBuildSettings { get; set; }

        internal static void ResetScenes()
        {
            loaded.Clear();
            loaded.Add(new Scene { index = 0, name = "Main" });
        }

        public static int sceneCount
        {
            get { return loaded.Count; }
        }

        public static Scene GetActiveScene()
        {
            return loaded[0];
        }

        /// <summary>
        /// Only reports whether the scene is loaded: nothing becomes active and activeSceneChanged
        /// is not raised, unlike Unity.
        /// </summary>
        public static bool SetActiveScene(Scene scene)
        {
            return scene.isLoaded;
        }

        public static Scene GetSceneAt(int index)
        {
            return loaded[index];
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return loaded.FirstOrDefault(s => s.index == buildIndex);
        }

        public static Scene GetSceneByName(string name)
        {
            return loaded.FirstOrDefault(s => s.name == name);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= sceneCountInBuildSettings)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new SceneLoad(new Scene { index = sceneBuildIndex, name = "Scene" + sceneBuildIndex }, mode);
            Player.CompleteNextFrame(op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Loading by name always fails here, whereas Unity loads a named scene that is listed
            // in the build settings.
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return null;
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneBuildIndex, mode);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode);
        }

        sealed class SceneLoad : AsyncOperation
        {
            public SceneLoad(Scene scene, LoadSceneMode mode)
            {
                completed += op =>
                {
                    if (mode == LoadSceneMode.Single)
                    {
                        foreach (var go in Player.Roots().Where(g => !g.dontDestroyOnLoad))
                            Object.Destroy(go);
                        // Scenes dropped by a single load raise no sceneUnloaded here, unlike
                        // Unity.
                        loaded.Clear();
                        Time.LevelLoaded();
                    }
                    loaded.Add(scene);
                    sceneLoaded?.Invoke(scene, mode);
                };
            }
        }
    }
}
