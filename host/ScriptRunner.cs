using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Reads the script's lines and drives the engine: time, Rewired input, the mouse, gamepads,
/// typing, and the screen printout.
/// </summary>
public class ScriptRunner
{
    private readonly TextWriter output;

    public ScriptRunner(TextWriter output)
    {
        this.output = output;
    }

    public void Run(TextReader script)
    {
        string line;
        while (!Engine.QuitRequested && (line = script.ReadLine()) != null)
        {
            int comment = line.IndexOf('#');
            string[] words = (comment >= 0 ? line.Substring(0, comment) : line)
                .Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }

            this.output.WriteLine("> " + string.Join(" ", words));
            this.Execute(words);
        }

        this.output.WriteLine(Engine.QuitRequested ? "Application quit" : "Script ended");
        this.output.Flush();
    }

    private void Execute(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                Engine.RunSeconds(Number(words[1]));
                break;
            case "press":
                Player(words[1]).HostSetButton(words[2], true);
                Engine.RunFrame();
                Player(words[1]).HostSetButton(words[2], false);
                Engine.RunFrame();
                break;
            case "hold":
                Player(words[1]).HostSetButton(words[2], true);
                Engine.RunFrame();
                break;
            case "release":
                Player(words[1]).HostSetButton(words[2], false);
                Engine.RunFrame();
                break;
            case "axis":
                Player(words[1]).HostSetAxis(words[2], Number(words[3]));
                Engine.RunFrame();
                break;
            case "point":
                this.Point(words[1], string.Join(" ", words.Skip(2)));
                Engine.RunFrame();
                break;
            case "type":
                this.Type(words[1], string.Join(" ", words.Skip(2)));
                Engine.RunFrame();
                break;
            case "connect":
                ReInput.HostConnectJoystick(int.Parse(words[1]));
                Engine.RunFrame();
                break;
            case "disconnect":
                ReInput.HostDisconnectJoystick(int.Parse(words[1]));
                Engine.RunFrame();
                break;
            case "screen":
                this.output.Write(Screen());
                break;
            default:
                this.output.WriteLine("Unknown script line: " + words[0]);
                break;
        }
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static Player Player(string word)
    {
        return word == "system" ? ReInput.players.GetSystemPlayer() : ReInput.players.GetPlayer(int.Parse(word));
    }

    /// <summary>
    /// Puts the player's cursor on the centre of the active UI object named so, or showing that
    /// text: the mouse for a mouse player, the cursor itself for a gamepad player.
    /// </summary>
    private void Point(string player, string name)
    {
        RectTransform target = Object.FindObjectsOfType<RectTransform>()
            .FirstOrDefault(r => r.name == name || TextOf(r.gameObject) == name);
        if (target == null)
        {
            this.output.WriteLine("Nothing on screen is called " + name);
            return;
        }

        Player input = Player(player);
        if (input.controllers.hasMouse)
        {
            Input.mousePosition = target.position;
            return;
        }

        UICursor cursor = Object.FindObjectsOfType<UICursor>().FirstOrDefault(c => c.InputPlayerID == input.id);
        if (cursor != null)
        {
            cursor.RectTransform.position = target.position;
        }
        else
        {
            this.output.WriteLine("Player " + player + " has no cursor");
        }
    }

    private void Type(string name, string text)
    {
        TMP_InputField field = Object.FindObjectsOfType<TMP_InputField>().FirstOrDefault(f => f.name == name);
        if (field == null)
        {
            this.output.WriteLine("No input field called " + name);
            return;
        }

        field.text = text;
    }

    private static string TextOf(GameObject gameObject)
    {
        var tmp = gameObject.GetComponent<TMP_Text>();
        if (tmp != null)
        {
            return tmp.text;
        }

        var text = gameObject.GetComponent<Text>();
        return text != null ? text.text : null;
    }

    /// <summary>
    /// What the screen shows: the active UI objects (interactive and selected ones marked, with
    /// their texts), each sprite's position, and in an arena the fighters' positions and alive
    /// states.
    /// </summary>
    public static string Screen()
    {
        var screen = new StringBuilder();
        screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "--- screen at {0:0.00}s", Time.unscaledTime));
        foreach (var root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
        {
            Describe(root, 0, screen);
        }

        foreach (var sprite in Object.FindObjectsOfType<SpriteRenderer>())
        {
            Vector3 p = sprite.transform.position;
            float angle = sprite.transform.rotation.eulerAngles.z;
            screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "sprite {0} ({1:0.00}, {2:0.00}){3}", sprite.name, p.x, p.y,
                Mathf.Abs(Mathf.DeltaAngle(0, angle)) < 0.5f ? string.Empty : string.Format(CultureInfo.InvariantCulture, " turned {0:0}", angle)));
        }

        foreach (var particles in Object.FindObjectsOfType<ParticleSystem>())
        {
            Vector3 p = particles.transform.position;
            screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "particles {0} ({1:0.00}, {2:0.00}){3}",
                particles.name, p.x, p.y, particles.isEmitting ? " emitting" : string.Empty));
        }

        foreach (var player in Object.FindObjectsOfType<PlayerController>().OrderBy(p => p.name))
        {
            Vector3 p = player.transform.position;
            screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "fighter {0} ({1:0.00}, {2:0.00}) {3}",
                player.name, p.x, p.y, player.IsAlive ? "alive" : "out"));
        }

        return screen.ToString();
    }

    private static void Describe(Transform transform, int depth, StringBuilder screen)
    {
        if (!transform.gameObject.activeInHierarchy || !(transform is RectTransform))
        {
            return;
        }

        string text = TextOf(transform.gameObject);
        var image = transform.GetComponent<Image>();
        if (text == null && image != null && image.sprite != null)
        {
            text = image.sprite.name;
        }

        var interactive = transform.GetComponent<UIInteractiveObject>();
        var selectable = transform.GetComponent<Selectable>();
        string mark = interactive != null ? (interactive.IsInteractive ? " [button]" : " [button, off]")
            : selectable != null ? (selectable.interactable ? " [button]" : " [button, off]")
            : transform.GetComponent<UICursor>() != null ? string.Format(CultureInfo.InvariantCulture, " [cursor at {0:0}, {1:0}]", transform.position.x, transform.position.y)
            : string.Empty;
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == transform.gameObject)
        {
            mark += " [selected]";
        }

        if (text != null || mark.Length > 0 || transform.GetComponent<Canvas>() != null)
        {
            screen.Append(' ', depth * 2).Append(transform.name).Append(mark);
            if (!string.IsNullOrEmpty(text))
            {
                screen.Append(" \"").Append(text).Append('"');
            }

            screen.AppendLine();
            depth++;
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            Describe(transform.GetChild(i), depth, screen);
        }
    }
}
