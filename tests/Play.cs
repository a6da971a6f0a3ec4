using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Each test starts the example afresh with empty PlayerPrefs and reads what it printed.</summary>
public abstract class Play : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();

    protected Play(int money = 0)
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        if (money > 0) PlayerPrefs.SetInt("Money", money);
        Console.SetOut(output);
        Program.Start();
    }

    public void Dispose() => Console.SetOut(console);

    /// <summary>What was printed since the last call.</summary>
    protected string Heard()
    {
        string s = output.ToString();
        output.GetStringBuilder().Clear();
        return s;
    }

    /// <summary>Clicks at a player's pace: the click's sound has ended before the next one.</summary>
    protected static void Click(string name)
    {
        Program.Execute("click " + name);
        Wait(0.5f);
    }
    protected static void Wait(float seconds) => Engine.RunFrames(seconds);
    protected static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
    protected static bool Shown(string name) => GameObject.Find(name) != null;
    protected static GameObject Taxi => GameObject.FindGameObjectWithTag("Player");

    protected static void EnterGarage()
    {
        Click("Play");
        Wait(0.1f);
    }

    /// <summary>Runs frames until the condition holds; false if it did not within the time.</summary>
    protected static bool Until(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds; t += Engine.FrameTime)
        {
            if (condition()) return true;
            Wait(Engine.FrameTime);
        }
        return condition();
    }

    /// <summary>From the garage into Patrol, then waits for the order.</summary>
    protected static void StartAndWaitOrder()
    {
        Click("Play");
        Assert.True(Until(() => Shown("Order Info"), 16));
    }

    protected static Transform ArrowTarget => UnityEngine.Object.FindObjectOfType<Arrow2D>().target;

    protected static GameObject[] Clients => Engine.RootObjects.Where(g => g.GetComponent<Civilian>() != null).ToArray();
}
