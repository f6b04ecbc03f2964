using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // Small helpers the scene and prefab builders use in place of Unity's scene files.
    public static class SceneKit
    {
        const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // new GameObject named `name`, under parent (if not null), SetActive(active)
        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            GameObject obj = new GameObject(name);
            if (parent != null)
                obj.transform.SetParent(parent, false);
            obj.SetActive(active);
            return obj;
        }

        // new GameObject with component T added (T: Component), returns the component
        public static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Obj(name, parent, active).AddComponent<T>();
        }

        // sets a field or property (public or private, walking base types) by reflection
        public static void Set(object target, string member, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(member, MemberFlags);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
                PropertyInfo property = type.GetProperty(member, MemberFlags);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, value);
                    return;
                }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        // a Text child made the same way
        public static Text Label(string name, Transform parent, string text = "")
        {
            Text label = Make<Text>(name, parent);
            label.text = text;
            return label;
        }
    }

    public static class Scenes
    {
        // registers every scene and prefab with UnityEngine.EngineHost; tests call it too
        public static void RegisterAll()
        {
            MenuScenes.Register();
            MatchScenes.Register();
            Prefabs.Register();
        }
    }
}
