using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps one world, so tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds a script's objects as a scene would hold them: each unset public field gets a fresh
/// object (a GameObject starts hidden, a RectTransform has an Image), a sound or sprite gets a placeholder named after the
/// field, and a field of the scene's Sfx gets the scene's one.
/// </summary>
static class Scene
{
    public static Sfx sfx;

    /// <summary>Opens an empty scene with its Sfx object, as every scene of the game has.</summary>
    public static void Open(string name)
    {
        Host.Reset(name);
        NewSfx();
    }

    public static Sfx NewSfx()
    {
        sfx = null;
        return sfx = Make<Sfx>("Sfx", null, s => s.gameObject.AddComponent<AudioSource>());
    }

    public static T Make<T>(string name = null, Transform parent = null, Action<T> wire = null) where T : Component
    {
        return (T)Make(typeof(T), name ?? typeof(T).Name, parent, c => wire?.Invoke((T)c));
    }

    static Component Make(Type type, string name, Transform parent, Action<Component> wire)
    {
        GameObject go = Obj(name, parent, false);
        Component script = Add(go, type);
        wire?.Invoke(script);
        go.SetActive(true);
        return script;
    }

    /// <summary>Adds a script to an object that is still being built, and fills its fields.</summary>
    public static T Add<T>(GameObject go) where T : Component
    {
        return (T)Add(go, typeof(T));
    }

    static Component Add(GameObject go, Type type)
    {
        Component script = go.AddComponent(type);
        if (type.Assembly == typeof(Sfx).Assembly)
        {
            Fill(script);
        }
        return script;
    }

    static void Fill(Component script)
    {
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            if (f.GetValue(script) != null || f.IsDefined(typeof(HideInInspector)) || t.IsAbstract)
            {
                continue;
            }
            f.SetValue(script, t == typeof(Sfx) && sfx != null ? sfx
                : t == typeof(GameObject) ? Obj(f.Name, null, false)
                : t == typeof(Transform) ? Obj(f.Name).transform
                : t == typeof(RectTransform) ? Make<Image>(f.Name).transform
                : t == typeof(Sprite) || t == typeof(AudioClip) ? Resources.Load(f.Name, t)
                : typeof(Component).IsAssignableFrom(t) ? Make(t, f.Name, null, null)
                : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
                : null);
        }
    }

    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A touchable target: an Image with a collider.</summary>
    public static GameObject Target(string name, Transform parent = null)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    /// <summary>
    /// A tool in its menu slot, beside the slot's "Tick" (scaled to 0 and hidden) and "Particles",
    /// with its trigger bound to the scene's handler and the named children inside it.
    /// </summary>
    public static Item Tool(GameSceneManager scene, string name, UnityAction<GameObject> handler, params string[] children)
    {
        Transform slot = Obj(name + " Slot").transform;
        Obj("Tick", slot, false).transform.localScale = Vector3.zero;
        Obj("Particles", slot, false);
        Obj("Particle", slot, false);
        Item tool = Make<Item>(name, slot, item =>
        {
            item.gameSceneManager = scene;
            item.canDrag = true;
            item.gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>(name);
            item.gameObject.AddComponent<BoxCollider2D>();
            item.gameObject.AddComponent<Animator>();
            if (handler != null)
            {
                item.onTrigger.AddListener(handler);
            }
            foreach (string child in children)
            {
                Target(child, item.transform).AddComponent<ParticleSystem>();
            }
        });
        // Its Start notes where it belongs, as for the tools a scene opens with.
        Host.Frame();
        return tool;
    }

    /// <summary>A scene's list of tools: this one, then two locked until EnableNext opens them in turn.</summary>
    public static GameObject[] Pair(Item tool)
    {
        Item next = Tool(tool.gameSceneManager, "Next", null), after = Tool(tool.gameSceneManager, "After", null);
        next.canDrag = after.canDrag = false;
        return new[] { tool.gameObject, next.gameObject, after.gameObject };
    }

    /// <summary>The step opened the next tool, and only that one.</summary>
    public static bool Opened(GameObject[] tools)
    {
        return tools[1].GetComponent<Item>().canDrag && !tools[2].GetComponent<Item>().canDrag;
    }

    /// <summary>A step is over: the tool's tick shows and the next tool is open.</summary>
    public static void Done(Item tool, GameObject[] tools)
    {
        Assert.True(Shown(tool.transform.parent, "Tick"));
        Assert.True(Opened(tools));
        NoErrors();
    }

    /// <summary>Presses a tool, touches the target with it and lets go, then runs on.</summary>
    public static void Use(Item tool, GameObject target, float seconds = 0f)
    {
        Host.Press(tool.gameObject);
        Host.Touch(tool.gameObject, target);
        Host.Release(tool.gameObject);
        Host.Run(seconds);
    }

    public static bool Shown(Transform slot, string child)
    {
        return slot.Find(child).gameObject.activeSelf || slot.Find(child).localScale.x == 1f;
    }

    /// <summary>The scene's sound sources: Sfx's own, then the looping ones it added.</summary>
    public static AudioSource[] Sources()
    {
        return sfx.gameObject.GetComponents<AudioSource>();
    }

    public static void NoErrors()
    {
        Assert.Empty(Host.Errors);
    }
}
