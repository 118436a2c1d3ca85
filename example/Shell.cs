/*
 * Turns one typed line into host calls. The first word picks the action, and the rest is used
 * whole or split at its last space into a name and a number: "hold Horizontal -1" holds Horizontal
 * at -1. Show prints the scene, selection, enabled texts, selectables, fps labels and sounds, and
 * in the Game scene only, players and projectile counts.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>Typed commands: the keyboard, mouse and screen of the stand-in host.</summary>
public static class Shell
{
    /// <summary>Runs one command line; false once the game is to quit.</summary>
    public static bool Run(string line, TextWriter output)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return true;
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space), rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        int last = rest.LastIndexOf(' ');
        string name = last < 0 ? rest : rest.Substring(0, last);
        // A missing or unparsable number leaves value at 0, so a bare "frames" asks for zero
        // frames. Program sets the invariant culture, so decimals use a point: "slide Master 0.5".
        float.TryParse(last < 0 ? rest : rest.Substring(last + 1), out float value);
        bool found = true;
        switch (command)
        {
            case "frames": Host.Frames((int)value); break;
            // press advances one frame itself; hold and type do not.
            case "press": Host.Press(rest); Host.Frame(); break;
            case "hold": Host.Hold(name, value); break;
            case "type": Host.Type(rest); break;
            case "click": found = Host.Click(rest); break;
            case "hover": found = Host.Hover(rest); break;
            case "slide": found = Host.Slide(name, value); break;
            case "show": Show(output); break;
            case "quit": return false;
            default: output.WriteLine("unknown command: " + command); break;
        }
        // found only changes for click, hover and slide, so only those report a missing target.
        if (!found) output.WriteLine("no active " + command + " target named " + rest);
        return true;
    }

    /// <summary>Prints what a player would see.</summary>
    public static void Show(TextWriter output)
    {
        output.WriteLine("scene " + Host.activeScene);
        GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
        output.WriteLine("selected " + (selected ? selected.name : "none"));
        foreach (Text text in Host.Live<Text>().Where(t => t.enabled))
        {
            CanvasRenderer canvas = text.GetComponent<CanvasRenderer>();
            // Alpha is printed only for texts with a CanvasRenderer, which Scenes adds to the HUD
            // texts alone.
            output.WriteLine($"text {text.name}: {text.text}" + (canvas && canvas.GetAlpha() < 0.99f ? $" (alpha {canvas.GetAlpha():0.00})" : ""));
        }
        foreach (Selectable s in Host.Live<Selectable>())
        {
            string state = s.interactable ? "" : " (not interactable)";
            if (s is Button) output.WriteLine("button " + s.name + state);
            if (s is Toggle toggle) output.WriteLine("toggle " + s.name + (toggle.isOn ? " on" : " off") + state);
            if (s is Slider slider) output.WriteLine($"slider {s.name} {slider.value:0.00}");
            if (s is InputField field) output.WriteLine("input " + s.name + ": " + field.text);
        }
        foreach (string label in GUI.labels) output.WriteLine("fps " + label);
        SoundManager sound = SoundManager.GetInstance();
        if (sound && sound.BGM.isPlaying) output.WriteLine($"music {sound.BGM.clip.name} volume {sound.BGM.volume:0.00} pitch {sound.BGM.pitch:0.00}");
        if (sound && sound.SFX.clip != null) output.WriteLine($"effect {sound.SFX.clip.name} volume {sound.SFX.volume:0.00}");
        // Players and projectiles are listed only in the Game scene.
        if (Host.activeScene != "Game") return;
        foreach (Player p in Host.Live<Player>()) output.WriteLine($"player {p.playerNbr} at ({p.transform.position.x:0.00}, {p.transform.position.z:0.00})");
        output.WriteLine($"bullets {Host.Live<Bullet>().Count()} lasers {Host.Live<Laser>().Count()}");
    }
}
