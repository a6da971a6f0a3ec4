using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part. It registers the two scenes, loads the menu and turns typed
/// commands, one a line, into the player's clicks and driving.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null) Execute(line);
    }

    public static void Start()
    {
        SceneManager.Register("Menu", Scenes.Menu);
        SceneManager.Register("Game", Scenes.Game);
        SceneManager.LoadSceneAsync("Menu", LoadSceneMode.Single);
        Engine.RunFrames(0.04f);
    }

    public static void Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.Length > 0 ? words[0] : "")
            {
                case "":
                    break;
                case "click":
                    Click(line.Trim().Substring(5).Trim());
                    break;
                case "drive":
                    Drive(Number(words[1]), Number(words[2]));
                    break;
                case "wait":
                    Engine.RunFrames(Number(words[1]));
                    break;
                case "look":
                    Look();
                    break;
                default:
                    Console.WriteLine("unknown command: " + line.Trim());
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("cannot read: " + line.Trim());
        }
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>Clicks the active button of that name; the click takes one frame, as input does.</summary>
    public static void Click(string name)
    {
        Button button = GameObject.Find(name)?.GetComponent<Button>();
        if (button == null)
        {
            Console.WriteLine("no button " + name);
            return;
        }
        button.onClick.Invoke();
        Engine.RunFrames(Engine.FrameTime);
    }

    /// <summary>The player's driving: the taxi is placed at (x, its height, z), facing the way it moved, and stopped.</summary>
    public static void Drive(float x, float z)
    {
        GameObject taxi = GameObject.FindGameObjectWithTag("Player");
        if (taxi == null)
        {
            Console.WriteLine("there is no taxi to drive");
            return;
        }
        var to = new Vector3(x, taxi.transform.position.y, z);
        Vector3 way = to - taxi.transform.position;
        if (way.sqrMagnitude > 0f) taxi.transform.rotation = Quaternion.LookRotation(way);
        taxi.transform.position = to;
        taxi.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    /// <summary>The screen as text: the active objects under the Canvas, then the world's active root objects.</summary>
    public static void Look()
    {
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null) Print(canvas.transform, 0);
        Console.WriteLine("World:");
        foreach (GameObject go in Engine.RootObjects)
        {
            if (go != canvas) Console.WriteLine("  " + go.name + " " + go.transform.position);
        }
    }

    private static void Print(Transform t, int depth)
    {
        if (!t.gameObject.activeSelf) return;
        string line = new string(' ', depth * 2) + t.name;
        Text text = t.GetComponent<Text>();
        if (text != null) line += ": \"" + text.text.Replace("\n", "\\n") + "\"";
        Image image = t.GetComponent<Image>();
        if (image != null) line += " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
        Quaternion q = t.localRotation;
        float angle = 2f * Mathf.Atan2(q.z, q.w) * Mathf.Rad2Deg;
        if (Mathf.Abs(angle) > 0.01f) line += " angle " + angle.ToString("0", CultureInfo.InvariantCulture);
        Console.WriteLine(line);
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1);
    }
}
