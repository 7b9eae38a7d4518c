/*
 * Builds the whole scene in code, then runs one frame so every behaviour has started before any
 * input is read. After that, each input line sets key states in the static Input or turns the
 * camera, and then advances the engine by whole frames. The printed lines are read straight from
 * the player, the message text and the lamp. Input keeps its state between commands, so a held key
 * stays down through later commands until it is released.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for one small scene: a player, the managers, a room switch with its light and
/// one item to take. Reads "look NAME", "press KEY", "hold KEY", "release KEY" and "wait SECONDS"
/// from standard input and prints what the screen shows after each.
/// </summary>
public static class Program
{
    /// <summary>
    /// Looks up a field of any visibility by reflection. A wrong name makes GetField return null,
    /// and SetValue then throws at run time. Private fields declared only on a base class are not
    /// found.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    /// <summary>
    /// Only the name and bounds are set: a cube of side size around the origin, with no vertices.
    /// </summary>
    static Mesh Mesh(string name, float size) => new Mesh { name = name, bounds = new Bounds(Vector3.zero, Vector3.one * size) };

    public static void Main()
    {
        var player = new GameObject("player");
        player.transform.position = new Vector3(0, 1, 0);
        player.AddComponent<CharacterController>();
        player.AddComponent<AudioSource>();
        player.AddComponent<CarInner>();
        var eye = new GameObject("camera");
        eye.transform.SetParent(player.transform, false);
        // With the player at height 1, this puts the camera at world height 1.7, level with the
        // switch.
        eye.transform.localPosition = new Vector3(0, 0.7f, 0);
        eye.AddComponent<Camera>();
        // Added last because Player's Awake looks up the child Camera, the CharacterController,
        // the AudioSource and the CarInner, so all of them must already exist.
        var pl = player.AddComponent<Player>();

        var item = new GameObject("cup");
        // This is about 1.93 from the camera at (0, 1.7, 0), inside the player's cast distance of
        // 3.
        item.transform.position = new Vector3(1.5f, 1, 1);
        item.AddComponent<MeshFilter>().sharedMesh = Mesh("cup", 0.2f);
        item.AddComponent<MeshRenderer>();
        item.AddComponent<BoxCollider>();
        // Without a Rigidbody, Item's Freeze and Unfreeze would have nothing to switch.
        item.AddComponent<Rigidbody>();
        item.AddComponent<Item>().id = 1;
        new GameObject("loader").AddComponent<GlobalLoader>().items = new[] { item.GetComponent<Item>() };
        var message = new GameObject("message", typeof(RectTransform)).AddComponent<Text>();
        message.gameObject.AddComponent<ErrorHandler>();

        var lamp = new GameObject("lamp").AddComponent<Light>();
        var sw = new GameObject("switch");
        // The switch sits 1.2 straight ahead along +z, so the unturned camera's ray meets it
        // first, at about 1.175 once the collider's half depth of 0.025 is taken off.
        sw.transform.position = new Vector3(0, 1.7f, 1.2f);
        sw.AddComponent<MeshFilter>();
        sw.AddComponent<MeshRenderer>();
        sw.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.05f);
        var roomSwitch = sw.AddComponent<RoomSwitch>();
        // These names must match RoomSwitch's own fields; renaming them there breaks this at run
        // time, not at compile time.
        Set(roomSwitch, "light", lamp);
        Set(roomSwitch, "onState", Mesh("switch-on", 0.1f));
        Set(roomSwitch, "offState", Mesh("switch-off", 0.1f));
        // Runs before the loop, so the first command already sees a cast made and a prompt built.
        Engine.Frame();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // At most two parts, so everything after the first space stays whole as the argument.
            // An empty line gives one empty word and lands in default.
            string[] words = line.Trim().Split(' ', 2);
            string arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "look":
                    var target = GameObject.Find(arg);
                    // Turns only the camera, toward the object's position; for example, "look cup"
                    // aims along (1.5, -0.7, 1). An unknown name leaves the camera as it was, but
                    // the frame still runs.
                    if (target != null) eye.transform.rotation = Quaternion.LookRotation(target.transform.position - eye.transform.position);
                    Engine.Frame();
                    break;
                // Down for one frame and up for the next, so GetKeyDown fires exactly once and a
                // tap costs two frames.
                case "press" when Enum.TryParse(arg, true, out KeyCode pressed):
                    Input.SetKey(pressed, true);
                    Engine.Frame();
                    Input.SetKey(pressed, false);
                    Engine.Frame();
                    break;
                // The guard covers both words; the key is set down only for hold.
                case "hold" or "release" when Enum.TryParse(arg, true, out KeyCode key):
                    Input.SetKey(key, words[0] == "hold");
                    Engine.Frame();
                    break;
                // The invariant culture makes "0.5" parse under any locale.
                case "wait" when float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds):
                    Engine.Frames(seconds);
                    break;
                default:
                    // Also reached when the argument does not parse, such as an unknown key name.
                    // The continue skips the state print.
                    Console.WriteLine("? look NAME | press KEY | hold KEY | release KEY | wait SECONDS");
                    continue;
            }
            Console.WriteLine("> " + line);
            // Multi-line prompts are joined with " / " so each report stays on one line.
            Console.WriteLine("  prompt:  " + (pl.prompt ?? "-").Replace("\n", " / "));
            // The message counts only while its alpha is above zero and its text is not empty.
            Console.WriteLine("  message: " + (message.color.a > 0 && message.text != "" ? message.text : "-"));
            Console.WriteLine("  held:    " + (pl.GetCurrentItem() == null ? "-" : pl.GetCurrentItem().name));
            Console.WriteLine("  light:   " + (lamp.enabled ? "on" : "off"));
        }
    }
}
