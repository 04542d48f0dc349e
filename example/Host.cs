// Host helpers shared by the scene builders (Scene0, Scene1) and the command loop: not game code.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Host
{
    // A GameObject with the given components under parent (null: a root), placed at world position pos.
    public static GameObject Make(string name, Transform parent, Vector3 pos, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.position = pos;
        return go;
    }

    // A UI object (RectTransform) at screen pixel pos (720 x 1280, origin bottom-left) with the given size.
    public static GameObject Ui(string name, Transform parent, Vector2 pos, Vector2 size, params Type[] components)
    {
        var types = new Type[components.Length + 1];
        types[0] = typeof(RectTransform);
        components.CopyTo(types, 1);
        var go = Make(name, parent, pos, types);
        go.GetComponent<RectTransform>().sizeDelta = size;
        return go;
    }

    // A UI Image.
    public static Image Img(string name, Transform parent, Vector2 pos, Vector2 size)
    {
        var img = Ui(name, parent, pos, size, typeof(Image)).GetComponent<Image>();
        img.sprite = Blank(name);
        return img;
    }

    // A UI Text showing text.
    public static Text Label(string name, Transform parent, Vector2 pos, string text)
    {
        var t = Ui(name, parent, pos, new Vector2(200, 60), typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    // A UI Button (with its Image) whose onClick runs action.
    public static Button Btn(string name, Transform parent, Vector2 pos, Vector2 size, UnityAction action)
    {
        var go = Img(name, parent, pos, size).gameObject;
        var b = go.AddComponent<Button>();
        b.image = go.GetComponent<Image>();
        OnClick(b, action);
        return b;
    }

    public static void OnClick(Button b, UnityAction action)
    {
        if (action != null)
        {
            b.onClick.AddListener(action);
        }
    }

    // A blank placeholder sprite carrying a name.
    public static Sprite Blank(string name)
    {
        var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    public static Sprite[] Blanks(string name, int count)
    {
        var a = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            a[i] = Blank(name + i);
        }
        return a;
    }

    // An inactive root that keeps prefab templates out of the scene: Instantiate copies of its children come out active.
    public static Transform Shelf(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.transform;
    }
}
