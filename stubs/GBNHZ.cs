// Stand-in for the ad service (GBNHZinit, GBNHZshow): no ads load here, so a listener is told
// false when it is added, and an ad that is asked for is not shown.
using System;

public static class GBNHZinit
{
    public static void AddOnLoadListener(Action<bool> listener) => listener(false);
    public static void RemoveOnLoadListener(Action<bool> listener) { }
}

public class GBNHZshow
{
    public static GBNHZshow Instance { get; } = new GBNHZshow();
    public void Show(string placement) => Console.WriteLine("[ad] " + placement + ": not shown, no ads here");
}
