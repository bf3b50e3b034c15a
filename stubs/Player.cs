// The one short example that does the Unity player's part: it builds in code the scene that a scene
// file would hold, runs Start once and Update every frame on active objects, reads the player's
// commands from standard input and, after each, prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns text commands into the engine's static Input fields, runs frames and prints the screen
/// after each. Build fills the GameManager and IconManager fields before its closing Frame, because
/// that frame is when each Start runs. Each Do sets Input, calls Frame and returns Show; "click"
/// finds only a button whose object is active. Frame clears the one-frame mouse flags, moves a
/// touch to Stationary, or drops it once Ended, so each command's input lasts one frame.
/// </summary>
public static class Player
{
    private static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

    public static void Main()
    {
        Build();
        Console.Write(Show());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(Do(line));
        }
    }

    /// <summary>Builds the scene, runs its first frame and returns its GameManager.</summary>
    public static GameManager Build()
    {
        // Unity reports the real screen size; here the screen is always 1080 by 1920.
        Screen.width = 1080;
        Screen.height = 1920;
        // Every frame counts as exactly a sixteenth of a second, so "wait 0.5" runs eight frames
        // and "wait 0" runs one; Unity measures deltaTime from the real length of the last frame.
        Time.deltaTime = 1f / 16;

        Add<Image>("Background2", null);
        Add<Image>("Background", null);

        GameObject managers = new GameObject("Managers");
        managers.AddComponent<Database>();
        managers.AddComponent<BackgroundManager>();
        managers.AddComponent<SwipeManager>();
        IconManager icons = managers.AddComponent<IconManager>();
        GameManager game = managers.AddComponent<GameManager>();

        game.start = new GameObject("start");
        game.startButton = AddButton("startButton", game.start);

        game.choice = new GameObject("choice");
        game.wealthButton = AddButton("wealthButton", game.choice);
        game.populationButton = AddButton("populationButton", game.choice);
        game.happinessButton = AddButton("happinessButton", game.choice);
        game.environmentButton = AddButton("environmentButton", game.choice);
        game.influenceButton = AddButton("influenceButton", game.choice);

        game.game = new GameObject("game");
        game.letterImage = Add<Image>("letterImage", game.game);
        game.letterText = Add<Text>("letterText", game.game);
        game.option0 = Add<Text>("option0", game.game);
        game.option1 = Add<Text>("option1", game.game);
        game.option2 = Add<Text>("option2", game.game);
        game.eraText = Add<Text>("eraText", game.game);
        game.noteButton = AddButton("noteButton", game.game);
        game.flower = Add<Image>("flower", game.game);
        game.money = Add<Image>("money", game.game);
        game.flower.gameObject.SetActive(false);
        game.money.gameObject.SetActive(false);
        icons.wealthEmpty = Add<Image>("wealthEmpty", game.game);
        icons.wealthFull = Add<Image>("wealthFull", game.game);
        icons.populationEmpty = Add<Image>("populationEmpty", game.game);
        icons.populationFull = Add<Image>("populationFull", game.game);
        icons.happinessEmpty = Add<Image>("happinessEmpty", game.game);
        icons.happinessFull = Add<Image>("happinessFull", game.game);
        icons.enviormentEmpty = Add<Image>("enviormentEmpty", game.game);
        icons.enviormentFull = Add<Image>("enviormentFull", game.game);
        icons.influenceEmpty = Add<Image>("influenceEmpty", game.game);
        icons.influenceFull = Add<Image>("influenceFull", game.game);

        game.note = new GameObject("note");
        game.backButton = AddButton("backButton", game.note);

        game.death = new GameObject("death");
        game.deathButton = AddButton("deathButton", game.death);

        Frame();
        return game;
    }

    private static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent?.transform;
        return o.AddComponent<T>();
    }

    private static Button AddButton(string name, GameObject parent)
    {
        return Add<Image>(name, parent).gameObject.AddComponent<Button>();
    }

    /// <summary>Runs one command and returns what the screen then shows, or what was wrong.</summary>
    public static string Do(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float x = 0, y = 0;
        bool number = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
        bool point = words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y);

        switch (words.FirstOrDefault())
        {
            case "click" when words.Length == 2:
                Button button = GameObject.Find(words[1])?.GetComponent<Button>();
                if (button == null)
                {
                    return "no button " + words[1] + " on screen\n";
                }
                button.onClick.Invoke();
                Frame();
                break;
            case "press" when point:
                Input.mousePosition = new Vector3(x, y, 0);
                Input.mouseDown = true;
                Frame();
                break;
            case "touch" when point:
                Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(x, y) } };
                Frame();
                break;
            case "move" when point:
                if (Input.touchCount != 0)
                {
                    Input.touches[0] = new Touch { phase = TouchPhase.Moved, position = new Vector2(x, y) };
                }
                else
                {
                    Input.mousePosition = new Vector3(x, y, 0);
                }
                Frame();
                break;
            case "release" when words.Length == 1:
                if (Input.touchCount != 0)
                {
                    Input.touches[0].phase = TouchPhase.Ended;
                }
                else
                {
                    Input.mouseUp = true;
                }
                Frame();
                break;
            case "wait" when number:
                do
                {
                    Frame();
                    x -= Time.deltaTime;
                } while (x > 0);
                break;
            default:
                return "unknown command: " + line + "\n";
        }
        return Show();
    }

    /// <summary>Starts what has not started, then updates every behaviour on an active object.</summary>
    private static void Frame()
    {
        MonoBehaviour[] behaviours = GameObject.all.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.GetComponents<MonoBehaviour>()).ToArray();
        foreach (MonoBehaviour behaviour in behaviours)
        {
            if (started.Add(behaviour))
            {
                Call(behaviour, "Start");
            }
        }
        foreach (MonoBehaviour behaviour in behaviours)
        {
            Call(behaviour, "Update");
        }

        Input.mouseDown = false;
        Input.mouseUp = false;
        if (Input.touchCount != 0)
        {
            if (Input.touches[0].phase == TouchPhase.Ended)
            {
                Input.touches = new Touch[0];
            }
            else
            {
                Input.touches[0].phase = TouchPhase.Stationary;
            }
        }
    }

    private static void Call(MonoBehaviour behaviour, string method)
    {
        behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(behaviour, null);
    }

    /// <summary>A line for each active object with an Image or a Text: name, position, what it shows.</summary>
    private static string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (GameObject o in GameObject.all.Where(o => o.activeInHierarchy))
        {
            Vector3 at = o.transform.position;
            Text text = o.GetComponent<Text>();
            Image image = o.GetComponent<Image>();
            if (text != null)
            {
                Color c = text.color;
                screen.AppendLine(FormattableString.Invariant(
                    $"{o.name} ({at.x:0.#}, {at.y:0.#}) \"{text.text.Replace(Environment.NewLine, " / ")}\" colour ({c.r}, {c.g}, {c.b}, {c.a})"));
            }
            else if (image != null)
            {
                screen.AppendLine(FormattableString.Invariant(
                    $"{o.name} ({at.x:0.#}, {at.y:0.#}) {image.sprite?.name ?? "no sprite"} fill {image.fillAmount:0.###} alpha {image.color.a:0.###}"));
            }
        }
        return screen.AppendLine().ToString();
    }
}
