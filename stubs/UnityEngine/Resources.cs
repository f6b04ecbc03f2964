// Stand-in for the Unity engine's Resources folder and art assets: prefabs registered with EngineHost,
// ScriptableObject data from json files, and blank placeholders for sprites and sounds (no art here).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            Type type = typeof(T);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                GameObject root = EngineHost.LoadPrefab(path);
                if (root == null)
                    return null;
                return type == typeof(GameObject) || type == typeof(Object) ? (T)(Object)root : root.GetComponent<T>();
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return EngineHost.LoadAsset(type.FullName + ":" + path, () =>
                {
                    string file = Path.Combine(EngineHost.ResourcesDir, path + ".json");
                    if (!File.Exists(file))
                        return null;
                    var asset = (T)(Object)ScriptableObject.CreateInstance(type);
                    asset.name = Path.GetFileName(path);
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
                    return asset;
                });
            // Any path gives a blank sprite or clip, so these loads never return null, unlike
            // Unity, which returns null for an asset it can't find.
            if (type == typeof(Sprite) || type == typeof(AudioClip))
                return EngineHost.LoadAsset(type.FullName + ":" + path, () =>
                {
                    var placeholder = (T)Activator.CreateInstance(type, true);
                    placeholder.name = path;
                    return placeholder;
                });
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }
}
