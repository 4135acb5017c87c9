/*
 * Builds the whole game scene in code before any script runs. It registers prefab factories with
 * Resources, then creates the camera and the managers. Next it creates one object for each public
 * GameObject field of Game, picking the object's kind and its parent from the field's name.
 * Containers are made before their contents so that the parent lookup can find them. The alert
 * panel is then filled with its own elements, and Engine.Run is called only after every component
 * is attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code the scene that the engine's editor would hold: the camera, the canvas, every object
/// that the public GameObject fields of Game and AlertPanel name, the managers, and the prefabs that
/// Resources.Load names. Art is a blank placeholder sprite named after its object.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Sets the camera's pixel rect and the size of every panel, scroll view and viewport, so those
    /// fill the screen.
    /// </summary>
    static readonly Vector2 ScreenSize = new Vector2(1920, 1080);

    /// <summary>Objects in the world, drawn as sprites; all others are interface under the canvas.</summary>
    static readonly string[] WorldSprites = { "instructions", "character", "girl", "lep", "wizard", "lightning", "rag", "gameIncentive100m", "gameIncentive500m" };
    /// <summary>
    /// Only these world sprites get a BoxCollider2D, so only they can be reported by
    /// CollisionDetector; the instructions and incentive sprites have no collider.
    /// </summary>
    static readonly string[] Actors = { "character", "girl", "lep", "wizard", "lightning", "rag" };

    /// <summary>Texts that the scene sets and the scripts never change.</summary>
    static readonly Dictionary<string, string> FixedTexts = new Dictionary<string, string> {
        { "gameOverTotalDistanceLabel", "Total distance" }, { "gameOverHighScoreLabel", "High score" },
        { "gameOverCollectedLabel", "Collected" }, { "storeTitleLabel", "Store" }, { "gameDistanceMText", "m" },
        { "pausePausedText", "Paused" }, { "pauseTapToContinueText", "Tap to continue" },
    };

    /// <summary>Builds the scene and awakes it; the first frame then starts it.</summary>
    public static Game Build()
    {
        Engine.Reset();
        // The factories are registered before any manager or Game exists, so any Resources.Load of
        // a prefab later finds them.
        RegisterPrefabs();

        // The MainCamera tag is what lets Camera.main, used by Character and Player, find this
        // camera.
        var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        camera.GetComponent<Camera>().pixelRect = new Rect(0, 0, ScreenSize.x, ScreenSize.y);

        // The managers awake in this order: the config first, as the store's assets read it.
        new GameObject("ParseManager", typeof(ParseManager));
        new GameObject("StoreManager", typeof(StoreManager));
        new GameObject("AdManager", typeof(AdManager));
        new GameObject("TapjoyManager", typeof(TapjoyManager));
        var zoneGenerator = new GameObject("ZoneGenerator", typeof(ZoneGenerator));

        var game = new GameObject("Game", typeof(Game)).GetComponent<Game>();
        // Only GameObject fields are built by reflection below, so the one ZoneGenerator field and
        // the list field are set here by hand.
        game.zoneGenerator = zoneGenerator.GetComponent<ZoneGenerator>();
        game.meterMarkers = new List<GameObject>();
        // The field name doubles as the object name, which CreateField uses to pick the object's
        // kind and parent.
        var fields = typeof(Game).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.FieldType == typeof(GameObject)).ToList();
        var objects = new Dictionary<string, GameObject>();
        // Containers first, so that each interface object finds its parent: the canvas, the panels,
        // then the scroll views and their viewports. The alert panel comes last, drawn above all.
        foreach (var field in fields.OrderBy(f => f.Name == "canvas" ? 0 : f.Name == "alertPanel" ? 5 : f.Name.EndsWith("Panel") ? 1 : f.Name.EndsWith("ScrollView") ? 2 : f.Name.EndsWith("ViewPort") ? 3 : 4))
        {
            // The order keys are canvas 0, panels 1, scroll views 2, viewports 3, others 4, and
            // alertPanel 5. alertPanel is tested before the "Panel" suffix, so it is made last.
            // OrderBy is stable, so fields with the same key keep their reflection order.
            var go = CreateField(field.Name, objects);
            objects[field.Name] = go;
            field.SetValue(game, go);
        }
        // Character's SpeedFactor reads the Animator, so the Animator must be on the object
        // alongside Character.
        objects["character"].AddComponent<Animator>();
        objects["character"].AddComponent<Character>();
        objects["character"].AddComponent<CollisionDetector>();
        // The rag gets the same Collectable pick-up animation that the Coin prefab has.
        objects["rag"].AddComponent<Collectable>();
        // This runs after the loop because alertPanel is created last.
        BuildAlert(objects["alertPanel"]);

        Engine.Run();
        return game;
    }

    static GameObject CreateField(string name, Dictionary<string, GameObject> objects)
    {
        if (WorldSprites.Contains(name))
        {
            // World objects get no RectTransform and no parent.
            return Actors.Contains(name) ? World(name, typeof(BoxCollider2D)) : World(name);
        }
        if (name.EndsWith("Sound")) { return new GameObject(name, typeof(AudioSource)); }
        // The platforms are named in Game but used nowhere.
        if (name.EndsWith("Platform")) { return new GameObject(name); }
        // The canvas is the only interface object with no parent.
        if (name == "canvas") { return Ui(name, null, Vector2.zero, typeof(Canvas)); }
        // Every panel, alertPanel included, hangs straight under the canvas at full screen size.
        if (name.EndsWith("Panel")) { return Ui(name, objects["canvas"], ScreenSize, typeof(Image)); }
        // The parent is the container whose group the name begins with, the longest such group:
        // "gameOverScoreValue" goes under gameOverPanel, "gameCoinsLabel" under the canvas.
        var parent = objects.Where(o => name.StartsWith(Group(o.Key))).OrderByDescending(o => Group(o.Key).Length).First().Value;
        if (name.EndsWith("ScrollView")) { return Ui(name, parent, ScreenSize, typeof(Image), typeof(ScrollRect)); }
        if (name.EndsWith("ViewPort") || name.EndsWith("Content")) { return Ui(name, parent, ScreenSize); }
        return Element(name, parent);
    }

    static string Group(string container)
    {
        // Maps a container to the name prefix of its children, for example gameOverPanel gives
        // "gameOver". A scroll view or viewport keeps its full name. Any other object gives "\0",
        // which no field name starts with, so it never becomes a parent.
        if (container == "canvas") { return "game"; }
        if (container.EndsWith("Panel")) { return container.Substring(0, container.Length - "Panel".Length); }
        return container.EndsWith("ScrollView") || container.EndsWith("ViewPort") ? container : "\0";
    }

    /// <summary>A button, a text or an image, by the end of its name.</summary>
    static GameObject Element(string name, GameObject parent)
    {
        // The Btn and Button suffixes are checked first, so a name ending in "Button" is always a
        // button.
        if (name.EndsWith("Btn") || name.EndsWith("Button")) { return Ui(name, parent, new Vector2(100, 100), typeof(Image), typeof(Button)); }
        if (name.EndsWith("Label") || name.EndsWith("Value") || name.EndsWith("Text")) { return Label(name, parent); }
        return Ui(name, parent, new Vector2(100, 100), typeof(Image));
    }

    static GameObject Label(string name, GameObject parent)
    {
        var text = Ui(name, parent, new Vector2(300, 60), typeof(Text));
        // An empty text is skipped by Player.Show until a script sets it.
        text.GetComponent<Text>().text = FixedTexts.TryGetValue(name, out string value) ? value : string.Empty;
        return text;
    }

    static void BuildAlert(GameObject panel)
    {
        var alert = panel.AddComponent<AlertPanel>();
        // These parents are passed in directly because these objects are not Game fields, so
        // CreateField's prefix lookup never sees them.
        alert.titleImage = Element("titleImage", panel);
        alert.messageImage = Element("messageImage", panel);
        alert.buttonsImage = Element("buttonsImage", panel);
        alert.titleLabel = Element("titleLabel", alert.titleImage);
        alert.messageLabel = Element("messageLabel", alert.messageImage);
        alert.action1Button = Element("action1Button", alert.buttonsImage);
        alert.action2Button = Element("action2Button", alert.buttonsImage);
        alert.cancelButton = Element("cancelButton", alert.buttonsImage);
        alert.action1ButtonLabel = Element("action1ButtonLabel", alert.action1Button);
        alert.action2ButtonLabel = Element("action2ButtonLabel", alert.action2Button);
        alert.cancelButtonLabel = Element("cancelButtonLabel", alert.cancelButton);
    }

    static GameObject World(string name, params Type[] types)
    {
        var go = new GameObject(name, types);
        // The sprite is looked up by the object's own name.
        go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(name);
        return go;
    }

    static GameObject Ui(string name, GameObject parent, Vector2 size, params Type[] types)
    {
        // RectTransform comes first so that the object is an interface object, whatever the other
        // types are.
        var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(types).ToArray());
        // With worldPositionStays false, SetParent keeps the local position and scale rather than
        // the world ones.
        go.transform.SetParent(parent == null ? null : parent.transform, false);
        go.GetComponent<RectTransform>().sizeDelta = size;
        // Only objects with an Image get a sprite; text and viewport objects have none.
        if (go.GetComponent<Image>() != null) { go.GetComponent<Image>().sprite = Resources.Load<Sprite>(name); }
        return go;
    }

    static void RegisterPrefabs()
    {
        foreach (var name in new[] { "City", "Subway", "Log", "leftCap", "rightCap", "branch" })
        {
            // Each loop variable is captured separately, so every factory builds its own name.
            Resources.Register(name, () => World(name));
        }
        foreach (var name in new[] { "Gem", "Beam", "BlueOrb", "Bullet" })
        {
            Resources.Register(name, () => World(name, typeof(BoxCollider2D)));
        }
        // The coin also gets Collectable so that its pick-up animates.
        Resources.Register("Coin", () => World("Coin", typeof(BoxCollider2D), typeof(Collectable)));
        // These images are created without a parent, so the caller must parent them.
        Resources.Register("CoinImage", () => Ui("CoinImage", null, new Vector2(100, 100), typeof(Image)));
        Resources.Register("GemImage", () => Ui("GemImage", null, new Vector2(100, 100), typeof(Image)));
        Resources.Register("MeterMarker", () =>
        {
            var marker = World("MeterMarker", typeof(MeterMarker));
            // Player.Show reads the marker's label from child 0, so the first of these texts must
            // stay the first child.
            var texts = Enumerable.Range(1, 6).Select(i => new GameObject("meterMarkerText" + i, typeof(TextMesh))).ToList();
            texts.ForEach(t => t.transform.SetParent(marker.transform, false));
            var component = marker.GetComponent<MeterMarker>();
            component.meterMarkerText1 = texts[0];
            component.meterMarkerText2 = texts[1];
            component.meterMarkerText3 = texts[2];
            component.meterMarkerText4 = texts[3];
            component.meterMarkerText5 = texts[4];
            component.meterMarkerText6 = texts[5];
            return marker;
        });
        Resources.Register("iap", () =>
        {
            // The labels are built by Element, and the Label suffix turns each one into a Text.
            var go = Ui("iap", null, new Vector2(235, 300), typeof(Image), typeof(Button), typeof(Iap));
            var iap = go.GetComponent<Iap>();
            iap.TitleLabel = Element("TitleLabel", go);
            iap.PriceLabel = Element("PriceLabel", go);
            return go;
        });
        Resources.Register("StoreItemButton", () =>
        {
            var go = Ui("StoreItemButton", null, new Vector2(236, 382), typeof(Image), typeof(Button), typeof(Powerup));
            var powerup = go.GetComponent<Powerup>();
            powerup.CoinIconImage = Element("CoinIconImage", go);
            powerup.GemIconImage = Element("GemIconImage", go);
            powerup.TextLabel = Element("TextLabel", go);
            // TextLabel2 ends in "2", which is not a suffix Element knows, so Element would make
            // it an image; Label is called directly instead.
            powerup.TextLabel2 = Label("TextLabel2", go);
            return go;
        });
    }
}
