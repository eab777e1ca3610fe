// The player: does the engine's part for one script. It builds the scene (a GameObject holding the
// script, a GameObject for each of its public fields, one ModalWaitting wired the same way), fills
// Global.User from a profile for `user` (the part of the login scene, which this project lacks),
// calls Start, clicks the named buttons in turn and prints the screen after each step.
// Usage: dotnet run --project example -- SCRIPT [PROFILE.json] [BUTTON...]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    // The script's own public fields, the ones the engine wires.
    const BindingFlags Wired = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;

    public static void Main(string[] args)
    {
        MonoBehaviour script = Build(args[0]);
        ModalWaitting modal = ModalWaitting.Instance();
        var buttons = args.Skip(1);
        if (script is user)
        {
            Global.User = JsonSerializer.Deserialize<UserInfo>(File.ReadAllText(args[1]), new JsonSerializerOptions { IncludeFields = true });
            buttons = buttons.Skip(1);
        }
        Start(script);
        Print("Start", script, modal);
        foreach (string button in buttons)
        {
            Click(script, button);
            Print(button, script, modal);
        }
    }

    /// <summary>
    /// Loads a new level named after the script, holding the script and a ModalWaitting.
    /// </summary>
    public static MonoBehaviour Build(string scriptName)
    {
        Application.LoadLevel(scriptName);
        Wire(new GameObject("ModalWaitting").AddComponent(typeof(ModalWaitting)));
        return (MonoBehaviour)Wire(new GameObject(scriptName).AddComponent(typeof(user).Assembly.GetType(scriptName)));
    }

    // Fills each public field with a new GameObject of the field's name, holding the field's component.
    static Component Wire(Component script)
    {
        foreach (FieldInfo field in script.GetType().GetFields(Wired))
        {
            var gameObject = new GameObject(field.Name);
            gameObject.AddComponent<RectTransform>();
            if (field.FieldType == typeof(Button))
            {
                gameObject.AddComponent<Image>();
            }
            field.SetValue(script, field.FieldType == typeof(GameObject) ? gameObject : gameObject.AddComponent(field.FieldType));
        }
        return script;
    }

    public static void Start(MonoBehaviour script)
    {
        script.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(script, null);
    }

    public static void Click(MonoBehaviour script, string button)
    {
        ((Button)script.GetType().GetField(button).GetValue(script)).onClick.Invoke();
    }

    static void Print(string step, params Component[] scripts)
    {
        Console.WriteLine("== after " + step + ", level " + Application.loadedLevelName);
        foreach (Component script in scripts)
        {
            foreach (FieldInfo field in script.GetType().GetFields(Wired))
            {
                Console.WriteLine(field.Name + ": " + Describe(field.GetValue(script)));
            }
        }
    }

    static string Describe(object value)
    {
        switch (value)
        {
            case Text text:
                return text.text;
            case Button button:
                return "sprite " + button.image.overrideSprite?.name;
            case Image image:
                return "sprite " + image.overrideSprite?.name + ", size " + image.GetComponent<RectTransform>().sizeDelta;
            case AudioSource audio:
                return "clip " + audio.clip?.name + (audio.isPlaying ? ", playing" : ", stopped");
            case GameObject panel:
                return (panel.activeSelf ? "shown" : "hidden") + string.Concat(panel.GetComponent<RectTransform>().children.Select(sector =>
                {
                    Mesh mesh = sector.GetComponent<MeshFilter>().mesh;
                    Vector3[] rim = mesh.vertices;
                    return "\n  sector: " + rim.Length + " vertices, " + mesh.triangles.Length / 3 +
                        " triangles, colour " + sector.GetComponent<MeshRenderer>().material.color + ", rim " + rim[1] + " to " + rim[rim.Length - 1];
                }));
            default:
                return null;
        }
    }
}
