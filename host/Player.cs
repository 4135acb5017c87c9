using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A person at the screen: builds and starts the scene, then takes the typed commands tap, click
/// NAME, wait SECONDS, show, push PAYLOAD. It only taps, clicks, waits and reads what is shown.
/// </summary>
public class Player
{
    public Game Game { get; private set; }

    public Player()
    {
        Game = Scene.Build();
        Engine.Frame();
    }

    /// <summary>Runs one command line; returns false on quit.</summary>
    public bool Do(string line)
    {
        var parts = line.Trim().Split(new[] { ' ' }, 2);
        var argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        switch (parts[0])
        {
            case "": break;
            case "tap": Engine.Frame(true); break;
            case "click": Click(argument); break;
            case "wait":
                float seconds;
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) { Console.WriteLine("error: wait takes a number of seconds"); break; }
                Wait(seconds);
                break;
            case "show": Console.Write(Show()); break;
            case "push": Parse.ParsePush.Deliver(argument); Engine.Frame(); break;
            case "quit": return false;
            default: Console.WriteLine("error: unknown command '" + parts[0] + "' (tap, click NAME, wait SECONDS, show, push PAYLOAD, quit)"); break;
        }
        return true;
    }

    public void Wait(float seconds)
    {
        for (var i = 0; i < Math.Round(seconds / Engine.FrameTime); i++) { Engine.Frame(); }
    }

    /// <summary>Clicks the named button when it can be seen, then plays one frame.</summary>
    public bool Click(string name)
    {
        var visible = Visible();
        var button = visible.FirstOrDefault(o => o.GetComponent<Button>() != null && ScreenName(o, visible) == name);
        if (button == null)
        {
            Console.WriteLine("error: no button '" + name + "' on the screen");
            return false;
        }
        button.GetComponent<Button>().onClick.Invoke();
        Engine.Frame();
        return true;
    }

    /// <summary>The game state, every text that can be seen, the buttons, and what is in the world on screen.</summary>
    public string Show()
    {
        var screen = new StringBuilder("state: " + Game.gameState + "\n");
        var visible = Visible();
        foreach (var o in visible.Where(o => o.GetComponent<Text>() != null && !string.IsNullOrEmpty(o.GetComponent<Text>().text)))
        {
            screen.Append("text " + ScreenName(o, visible) + ": " + o.GetComponent<Text>().text.Replace("\n", " / ") + "\n");
        }
        foreach (var o in visible.Where(o => o.GetComponent<Button>() != null))
        {
            screen.Append("button " + ScreenName(o, visible) + " [" + o.GetComponent<Image>().sprite.name + "]\n");
        }
        var camera = Camera.main;
        var world = visible.Where(o => o.GetComponent<SpriteRenderer>() != null && o.GetRight() > camera.MinX() && o.GetLeft() < camera.MaxX())
            .Where(o => o.GetComponent<Collider2D>() == null || o.GetComponent<Collider2D>().enabled)
            .Select(o => o.GetComponent<MeterMarker>() != null ? "marker '" + o.transform.GetChild(0).GetComponent<TextMesh>().text + "'" : o.name + "(" + o.GetComponent<SpriteRenderer>().sprite.name + ")");
        screen.Append("world: " + string.Join(", ", world.GroupBy(n => n).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key)) + "\n");
        return screen.ToString();
    }

    /// <summary>
    /// Objects that a person sees: active, neither they nor a panel above them faded out, and not
    /// covered: under the canvas what is drawn later lies above, and a shown panel covers all that
    /// is drawn before it.
    /// </summary>
    List<GameObject> Visible()
    {
        var shown = Engine.Objects.Where(o => o.activeInHierarchy && Shown(o.transform)).ToList();
        var layers = Game.canvas.transform.Cast<Transform>().ToList();
        var top = layers.FindLastIndex(t => t.name.EndsWith("Panel") && shown.Contains(t.gameObject));
        return shown.Where(o => { var i = layers.IndexOf(Layer(o.transform)); return i < 0 || i >= top; }).ToList();
    }

    /// <summary>The canvas's child that holds the object, or the object's root outside the canvas.</summary>
    Transform Layer(Transform t)
    {
        return t.parent == null || t.parent == Game.canvas.transform ? t : Layer(t.parent);
    }

    static bool Shown(Transform t)
    {
        if (t == null) { return true; }
        var o = t.gameObject;
        var group = o.GetComponent<CanvasGroup>();
        var graphic = o.GetComponent<Graphic>();
        var sprite = o.GetComponent<SpriteRenderer>();
        return (group == null || group.alpha >= 0.01f) && (graphic == null || graphic.color.a >= 0.01f)
            && (sprite == null || (sprite.enabled && sprite.color.a >= 0.01f)) && Shown(t.parent);
    }

    /// <summary>
    /// The object's name; where several objects on the screen share it, its parent's name before
    /// it when that tells them apart ("StoreItemButton(Clone)#4/TextLabel"), else its place among
    /// them ("StoreItemButton(Clone)#4").
    /// </summary>
    static string ScreenName(GameObject o, List<GameObject> visible)
    {
        var same = visible.Where(v => v.name == o.name).ToList();
        if (same.Count == 1) { return o.name; }
        if (o.transform.parent != null && same.Select(v => v.transform.parent).Distinct().Count() == same.Count)
        {
            return ScreenName(o.transform.parent.gameObject, visible) + "/" + o.name;
        }
        return o.name + "#" + (same.IndexOf(o) + 1);
    }
}
