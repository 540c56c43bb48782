// The engine's part: builds the scenes that the Unity scene files and prefabs would hold, with blank
// placeholder art and sound, and runs their frames from typed commands. The tests build through it too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers shared by both scenes: reflection access to private fields, named placeholder assets,
/// hidden panels and the "wait" command.
/// </summary>
public static class Scene_Setup
{
    // Private [SerializeField] fields are set as the scene would set them.
    public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);
    public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);
    /// <summary>
    /// The lookup searches the object's own runtime type, so a private field declared only on a
    /// base class is not found. An unknown name gives a null FieldInfo, and Set or Get then throws.
    /// </summary>
    static FieldInfo Field(object target, string field) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    /// <summary>
    /// Makes one new asset per name, in the given order, so index 0 is the first name. For example,
    /// Background[0] is "Background_1". The names are what Show and the sound lines print.
    /// </summary>
    public static List<T> Assets<T>(params string[] names) where T : UnityEngine.Object, new() =>
        names.Select(name => new T { name = name }).ToList();

    /// <summary>
    /// Panels start inactive, so Show lists a panel as open only after game code activates it.
    /// </summary>
    public static GameObject Panel(string name)
    {
        GameObject panel = new GameObject(name);
        panel.SetActive(false);
        return panel;
    }

    // "wait SECONDS" runs frames with no key.
    public static bool Wait(string[] words)
    {
        // Needs exactly two words, with the number parsed in the invariant culture so "0.5" reads
        // the same in any locale. Anything else gives false, which the caller reports as an
        // unknown command. Engine.Run rounds seconds / FrameTime, so "wait 1" runs 60 frames and
        // "wait 0.001" runs none but still succeeds.
        if (words.Length != 2 || words[0] != "wait" || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            return false;
        Engine.Run(seconds);
        return true;
    }
}

/// <summary>
/// Wires the level scene's objects together and keeps references to them for Command and Show.
/// </summary>
public class Level_Scene
{
    public readonly Level_Machine Machine;
    public readonly Level Level;
    public readonly Level_UI UI;
    public readonly Audio_Setting Audio;
    public readonly AudioSource Music;
    public readonly List<AudioSource> FX;
    public readonly Animator Fade, UI_Fade;
    public readonly Image Background;
    public readonly Text Score, Level_Win, Level_Loose;

    public Level_Scene(int level = 1, int goal = 10)
    {
        // Empties any earlier scene first. Until Engine.Play below, AddComponent wakes nothing, so
        // every field is set before any Awake runs.
        Engine.Reset();
        Machine = new Level_Machine
        {
            name = "Level_Machine", Level = level, Destroy_block = goal,
            Background = Scene_Setup.Assets<Sprite>("Background_1", "Background_2", "Background_3"),
            Music_Clip_Menu = Scene_Setup.Assets<AudioClip>("Menu", "Customization", "No_Access"),
            Music_Clip_Level = Scene_Setup.Assets<AudioClip>("Level_1", "Level_2", "Level_3", "Level_4", "Level_5", "Level_6"),
            Music_Clip_Complete = Scene_Setup.Assets<AudioClip>("Win", "Lose"),
            FX_Clip_Menu = Scene_Setup.Assets<AudioClip>("Button"),
            FX_Clip_Level = Scene_Setup.Assets<AudioClip>("Rotate", "Fall", "Erase"),
        };

        GameObject audio = new GameObject("Audio_Setting");
        Audio = audio.AddComponent<Audio_Setting>();
        Music = audio.AddComponent<AudioSource>();
        // Four effect sources share the audio object; Play_FX_Menu always uses index 0, and
        // Play_FX_Level's source must be 0 to 3.
        FX = Enumerable.Range(0, 4).Select(i => audio.AddComponent<AudioSource>()).ToList();
        Scene_Setup.Set(Audio, "_level_Machine", Machine);
        Scene_Setup.Set(Audio, "_music_Source", Music);
        Scene_Setup.Set(Audio, "_fx_Sources", FX);
        Scene_Setup.Set(Audio, "_setting_Panel", Scene_Setup.Panel("Setting_Panel"));

        GameObject fade = new GameObject("Fade_Screen");
        Fade = fade.AddComponent<Animator>();
        Scene_Setup.Set(fade.AddComponent<Fade_Screen>(), "_animator", Fade);

        UI = new GameObject("Level_UI").AddComponent<Level_UI>();
        Scene_Setup.Set(UI, "_level_Machine", Machine);
        Scene_Setup.Set(UI, "_text_Score", Score = new GameObject("Text_Score").AddComponent<Text>());
        Scene_Setup.Set(UI, "_text_Level_Win", Level_Win = new GameObject("Text_Level_Win").AddComponent<Text>());
        Scene_Setup.Set(UI, "_text_Level_Loose", Level_Loose = new GameObject("Text_Level_Loose").AddComponent<Text>());
        Scene_Setup.Set(UI, "_win_Panel", Scene_Setup.Panel("Win_Panel"));
        Scene_Setup.Set(UI, "_loose_Panel", Scene_Setup.Panel("Loose_Panel"));
        Scene_Setup.Set(UI, "_animator_FadeOut", UI_Fade = new GameObject("Level_Fade").AddComponent<Animator>());

        GameObject background = new GameObject("Background") { tag = "LevelUI" };
        Background = background.AddComponent<Image>();

        // A non-looping, one-second effect kept as a prefab, so it runs nothing until it is
        // instantiated. The MiniBlock prefab holds it as its destroy effect.
        ParticleSystem effect = Engine.Prefab("Effect_Destroy").AddComponent<ParticleSystem>();
        effect.loop = false;
        effect.duration = 1;
        effect.gameObject.AddComponent<CFX_AutoDestructShuriken>();
        GameObject mini = Engine.Prefab("MiniBlock");
        mini.AddComponent<SpriteRenderer>();
        MiniBlock miniBlock = mini.AddComponent<MiniBlock>();
        miniBlock.Effect_Destroy = effect;
        Level_Field field = Engine.Prefab("Level_Field").AddComponent<Level_Field>();
        Scene_Setup.Set(field, "_miniBlock", miniBlock);
        // The first letters R, G, B and Y are what Colour prints for tiles with these sprites.
        Scene_Setup.Set(field, "miniBlockSprites", Scene_Setup.Assets<Sprite>("Red", "Green", "Blue", "Yellow"));
        Scene_Setup.Set(field, "_level_Machine", Machine);

        Level = new GameObject("Level").AddComponent<Level>();
        Scene_Setup.Set(Level, "_scene_Machine", Machine);
        Scene_Setup.Set(Level, "_pref_level_Field", field);
        Scene_Setup.Set(Level, "_level_UI", UI);

        Engine.Play();
    }

    /// <summary>
    /// Reads Level's private _level_Field, the live field, not the prefab set in the constructor.
    /// </summary>
    public Level_Field Field => Scene_Setup.Get<Level_Field>(Level, "_level_Field");

    // The shown tiles of the field (x 1..16) and of the preview (x past 17).
    public List<MiniBlock> Tiles(bool preview = false) => !Field ? new List<MiniBlock>() :
        Field.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.position.x > 17 == preview)
            .Select(t => t.GetComponent<MiniBlock>()).ToList();

    /// <summary>
    /// The first word picks the action. A key word may be followed by a frame count: "left 3" runs
    /// three frames with left held. A bad or extra argument breaks out of the switch to Wait, which
    /// returns false.
    /// </summary>
    public bool Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        switch (words.FirstOrDefault())
        {
            case "left": case "right": case "down": case "z": case "up": case "escape":
                // A failed parse breaks anyway. "left 0" or a negative count runs no frames but
                // still returns true.
                if (words.Length > 2 || words.Length == 2 && !int.TryParse(words[1], out frames)) break;
                // Each Step holds the key again. Only the first frame sees it as pressed
                // (GetKeyDown), because later frames find it already held, and all three frames
                // see GetKey.
                for (int i = 0; i < frames; i++) Engine.Step(words[0]);
                // Releases every key, so the next command starts with none held.
                Input.Hold();
                return true;
            // These call the button handlers directly without running a frame.
            case "next": Level.Button_Next_Level(); return true;
            case "menu": Level.Load_Main_Menu(); return true;
            case "settings": UI.Show_Setting_Level(); return true;
            case "close": Audio.Button_Setting_Level(false); return true;
        }
        return Scene_Setup.Wait(words);
    }

    /// <summary>
    /// Truncates both coordinates to whole cells and takes the first tile in that cell. For
    /// example, (18.22, 9.5) matches a tile with x in 18..19 and y in 9..10. It returns the sprite
    /// name's first letter, or '.' if there is no tile.
    /// </summary>
    static char Colour(IEnumerable<MiniBlock> tiles, float x, float y) =>
        tiles.FirstOrDefault(t => (int)t.transform.position.x == (int)x && (int)t.transform.position.y == (int)y)
            ?.GetComponent<SpriteRenderer>().sprite.name[0] ?? '.';

    // The field from row 14 down to its lowest tile, the preview, the texts, the open panels and the background.
    public string Show()
    {
        StringBuilder text = new StringBuilder();
        List<MiniBlock> tiles = Tiles(), preview = Tiles(true);
        // With no tiles, lowest is 15, so the loop below prints no rows. With a tile at y 0, it
        // prints 15 rows, from 14 down to 0.
        int lowest = tiles.Count == 0 ? 15 : tiles.Min(t => (int)t.transform.position.y);
        for (int y = 14; y >= lowest; y--)
            text.AppendLine($"{y,2} {string.Concat(Enumerable.Range(1, 16).Select(x => Colour(tiles, x, y)))}");
        // The preview is shown as two pairs: the upper row (y 9.5), then the lower row (y 8.5), at
        // x 18 and 19.
        text.AppendLine($"next {Colour(preview, 18.22f, 9.5f)}{Colour(preview, 19.22f, 9.5f)} {Colour(preview, 18.22f, 8.5f)}{Colour(preview, 19.22f, 8.5f)}");
        // Lists the panels in this fixed order, naming only those whose own active flag is set.
        string[] open = new[] { Audio.Setting_Panel, UI.Win_Panel, UI.Loose_Panel }.Where(p => p.activeSelf).Select(p => p.name).ToArray();
        text.Append($"score {Score.text} | win text {Level_Win.text} | lose text {Level_Loose.text} | open: {(open.Length == 0 ? "none" : string.Join(", ", open))} | background {Background.sprite?.name}");
        return text.ToString();
    }
}

/// <summary>
/// Builds one object per effect script; Show reports each one's position, turn, activity, particles
/// and animator triggers.
/// </summary>
public class Effects_Scene
{
    public readonly ParticleSystem Looped, One_Shot;
    public readonly CFX_AutoStopLoopedEffect Auto_Stop;
    public readonly CFX_Demo_Translate Translate;
    public readonly CFX_AutoRotate Rotator;
    public readonly CFX_Demo_RotateCamera Camera;
    public readonly Animator Logo;
    readonly GameObject[] shown;

    public Effects_Scene()
    {
        Engine.Reset();
        Looped = new GameObject("Looped_Effect").AddComponent<ParticleSystem>();
        Auto_Stop = Looped.gameObject.AddComponent<CFX_AutoStopLoopedEffect>();
        Translate = Looped.gameObject.AddComponent<CFX_Demo_Translate>();
        Looped.gameObject.AddComponent<CFX_AutoDestructShuriken>();

        One_Shot = new GameObject("One_Shot_Effect").AddComponent<ParticleSystem>();
        One_Shot.loop = false;
        One_Shot.duration = 1;
        // This effect is set only to deactivate, not to be destroyed.
        One_Shot.gameObject.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;

        Rotator = new GameObject("Rotator").AddComponent<CFX_AutoRotate>();
        Rotator.rotation = new Vector3(0, 90, 0);

        GameObject centre = new GameObject("Centre");
        Camera = new GameObject("Camera").AddComponent<CFX_Demo_RotateCamera>();
        Camera.rotationCenter = centre.transform;
        Camera.transform.position = new Vector3(0, 0, -10);

        Logo = new GameObject("Logo").AddComponent<Animator>();
        Logo.gameObject.AddComponent<Logo_Swap_Color>();

        // Fixes the order of Show's lines; the array keeps an entry even after its object is
        // destroyed.
        shown = new[] { Looped.gameObject, One_Shot.gameObject, Rotator.gameObject, centre, Camera.gameObject, Logo.gameObject };
        // Play runs every Awake and OnEnable first. Both effects then start at time 0, so the
        // one-second shot counts as alive for about 60 frames.
        Engine.Play();
        Looped.Play();
        One_Shot.Play();
    }

    public bool Command(string line) => Scene_Setup.Wait(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));

    public string Show() => string.Join(Environment.NewLine, shown.Select(obj =>
    {
        // A destroyed object is reported by name instead of being inspected.
        if (!obj) return $"{obj.name}: destroyed";
        // The turn angle is 2·acos|W| in degrees, where Abs treats q and -q alike and Min guards
        // against rounding above 1. For example, W 1 gives 0, and a 90° turn has W ≈ 0.7071 and
        // gives 90.
        double turned = 2 * Math.Acos(Math.Min(1, Math.Abs(obj.transform.rotation.W))) * 180 / Math.PI;
        string line = $"{obj.name}: position {obj.transform.position}, turned {turned:0.#} deg";
        line += obj.activeSelf ? ", active" : ", inactive";
        ParticleSystem particles = obj.GetComponent<ParticleSystem>();
        // Counts child particle systems too.
        if (particles) line += particles.IsAlive(true) ? ", particles alive" : ", particles dead";
        Animator animator = obj.GetComponent<Animator>();
        // Prints every trigger ever set, in order, since the list is never cleared.
        if (animator) line += $", triggers [{string.Join(" ", animator.triggers)}]";
        return line;
    }));
}
