// The console player's part of the engine: it fills the serialized fields of the scene's
// components the way a scene file would, the plainest way that lets the code run. Every field
// the code left empty gets what the engine would deserialize: references to the scene's own
// components, blank placeholder objects for engine objects (sprites, images, texts, animators,
// plain GameObjects), data assets read from data/, arrays of placeholders, and empty arrays,
// lists, strings and serializable objects for the rest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Wiring
{
    /// <summary>The data/ folder of the checkout.</summary>
    public static string dataFolder = FindDataFolder();
    static readonly Dictionary<Type, ScriptableObject> assets = new Dictionary<Type, ScriptableObject>();
    /// <summary>Arrays of engine objects get this many placeholders unless the scene says otherwise.</summary>
    public const int DefaultArraySize = 10;

    static string FindDataFolder()
    {
        for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
        {
            if (File.Exists(Path.Combine(dir, "data", "locales.json"))) return Path.Combine(dir, "data");
        }
        return Path.Combine(Environment.CurrentDirectory, "data");
    }

    /// <summary>Reads a JSON file of data/ into an object of type T.</summary>
    public static T Read<T>(string file) => JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(dataFolder, file)));

    /// <summary>The data asset of that type, read from data/ once; a type with no file is a blank asset.</summary>
    public static T Asset<T>() where T : ScriptableObject => (T)Asset(typeof(T));

    static ScriptableObject Asset(Type type)
    {
        if (assets.TryGetValue(type, out ScriptableObject asset)) return asset;
        string file = Path.Combine(dataFolder, type.Name + ".json");
        asset = File.Exists(file)
            ? (ScriptableObject)JsonConvert.DeserializeObject(File.ReadAllText(file), type)
            : (ScriptableObject)Activator.CreateInstance(type);
        asset.name = type.Name;
        assets[type] = asset;
        return asset;
    }

    /// <summary>Forgets the assets read, so the next scene reads them fresh (a new game).</summary>
    public static void ReloadAssets() => assets.Clear();

    /// <summary>A plain scene object; with a parent it is made a child of it.</summary>
    public static GameObject Make(string name, Transform parent = null, string tag = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (tag != null) go.tag = tag;
        return go;
    }

    /// <summary>A blank placeholder: what a sprite, image, text or animated object of the scene reads back.</summary>
    public static GameObject Placeholder(string name, Transform parent)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<TextMeshProUGUI>();
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        go.AddComponent<Button>();
        go.AddComponent<DissolveThisObject>();
        return go;
    }

    /// <summary>
    /// Fills the empty serialized fields of a component, and of the scene components it creates
    /// on the way. sizes gives array lengths by field name; skip names fields left as they are.
    /// </summary>
    public static void Fill(Component component, Dictionary<string, int> sizes = null, params string[] skip)
    {
        foreach (FieldInfo f in SerializedFields(component.GetType()))
        {
            if (Array.IndexOf(skip, f.Name) >= 0) continue;
            object value = f.GetValue(component);
            if (!IsEmpty(value)) continue;
            int size = sizes != null && sizes.TryGetValue(f.Name, out int s) ? s : DefaultArraySize;
            f.SetValue(component, Value(f.FieldType, f.Name, component.transform, size, 0));
        }
    }

    static bool IsEmpty(object value) => value == null || value is Object o && o == null || value is string str && str.Length == 0;

    static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (Type t = type; t != null && t.Assembly == typeof(GM).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
            }
        }
    }

    static object Value(Type type, string name, Transform owner, int size, int depth)
    {
        if (type == typeof(string)) return "";
        if (type == typeof(GameObject)) return Placeholder(name, owner);
        if (typeof(ScriptableObject).IsAssignableFrom(type)) return Asset(type);
        if (typeof(Component).IsAssignableFrom(type)) return SceneComponent(type, name, owner);
        if (type == typeof(Sprite)) return new Sprite { name = name };
        if (type == typeof(Material)) return new Material { name = name };
        if (type == typeof(Texture2D)) return new Texture2D { name = name };
        if (type == typeof(AudioClip)) return AudioClip.Create(name, 1f);
        if (type == typeof(TMP_FontAsset)) return new TMP_FontAsset { name = name };
        if (type == typeof(Gradient)) return new Gradient();
        if (typeof(Object).IsAssignableFrom(type)) return Activator.CreateInstance(type);
        if (type.IsArray)
        {
            Type element = type.GetElementType();
            int length = typeof(Object).IsAssignableFrom(element) ? size : 0;
            Array array = Array.CreateInstance(element, length);
            for (int i = 0; i < length; i++) array.SetValue(Value(element, name + i, owner, size, depth + 1), i);
            return array;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
        if (!type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false) && depth < 4)
        {
            object instance = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                f.SetValue(instance, Value(f.FieldType, f.Name, owner, size, depth + 1));
            }
            return instance;
        }
        return type.IsValueType ? Activator.CreateInstance(type) : null;
    }

    /// <summary>The scene's own component of that type if there is one, else a new child carrying it.</summary>
    static Component SceneComponent(Type type, string name, Transform owner)
    {
        if (type == typeof(Camera))
        {
            GameObject cam = GameObject.FindWithTag("MainCamera");
            if (cam != null) return cam.GetComponent<Camera>();
        }
        if (type.Assembly == typeof(GM).Assembly)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                Component existing = go.GetComponent(type);
                if (existing != null) return existing;
            }
            GameObject holder = Make(name, owner);
            Component created = holder.AddComponent(type);
            Fill(created);
            return created;
        }
        if (type == typeof(Transform) || type == typeof(RectTransform)) return Placeholder(name, owner).transform;
        GameObject placeholder = Placeholder(name, owner);
        return placeholder.GetComponent(type) ?? placeholder.AddComponent(type);
    }
}
