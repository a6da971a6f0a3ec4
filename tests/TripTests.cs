/*
 * Tests of taxi trips. Each test starts in the garage with 3000 money, drives the game through
 * clicks, frame waits and direct taxi moves, and checks UI text, PlayerPrefs, money,
 * Time.timeScale and the printed "[sound]" lines.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TripTests : Play
{
    /// <summary>
    /// The 3000 passed to the base class is stored as Money before the game starts, and the last
    /// test's expected 3025 after AddScore(25) rests on it.
    /// </summary>
    public TripTests() : base(3000) => EnterGarage();

    /// <summary>
    /// Only x and z are passed, so the point's height is ignored.
    /// </summary>
    private static void DriveTo(Transform point) => Program.Drive(point.position.x, point.position.z);

    [Fact]
    public void TripOnSecondTaxiPaysDistanceAndEarningsLevel()
    {
        Click("Next");
        Click("Buy");
        Click("Upgrade 3");
        // One click of "Upgrade 3" after buying the next taxi is expected to store 2 under this
        // key.
        Assert.Equal(2, PlayerPrefs.GetInt("Upgrade 1 3"));
        Heard();
        float start = Time.time;
        StartAndWaitOrder();
        // Click has already waited 0.5 s after Play, so the range requires the order to appear at
        // least 4 s and at most 15.5 s after the click.
        Assert.InRange(Time.time - start, 4f, 15.5f);
        Assert.Contains("[sound] GotOrder", Heard());
        Assert.Matches(@"^From: \d+, \w+ \w+\nTo: \d+, \w+ \w+$", GameObject.Find("Order Info").GetComponentInChildren<Text>().text);

        Click("Confirm");
        Assert.Equal(2, Clients.Length);
        Transform pickup = ArrowTarget;
        DriveTo(pickup);
        Wait(0.1f);
        // Reaching the pickup must move the arrow to a different target, the drop-off.
        Transform drop = ArrowTarget;
        Assert.NotSame(pickup, drop);
        Assert.Contains("[sound] Checkpoint", Heard());

        int money = GameManager.Money;
        DriveTo(drop);
        // The win panel must stay hidden for at least 7.5 s after arriving and be shown by 8.1 s.
        Wait(7.5f);
        Assert.False(Shown("Win Panel"));
        Wait(0.6f);
        // The reward is the truncated pickup-to-drop distance plus 100. For example, a distance of
        // 123.7 gives 123 + 100 = 223.
        int reward = (int)(Vector3.Distance(pickup.position, drop.position) * 50 / 50) + 50 * 2;
        Assert.Equal("Your reward: " + reward, Get<Text>("Win Text").text);
        Assert.Equal(money + reward, GameManager.Money);
        Assert.Equal(0, Time.timeScale);
        Assert.Empty(Clients);

        Click("OK");
        Assert.False(Shown("Win Panel"));
        Assert.Equal(1, Time.timeScale);
        Assert.True(Shown("Red Dot"));
    }

    [Fact]
    public void ShopDuringTripResumesTheSameStep()
    {
        StartAndWaitOrder();
        Wait(2);
        Click("Shop");
        Click("Return");
        Click("Confirm");
        // Shop and Return are used before confirming, while walking to the pickup and while
        // waiting at the drop-off, and each time the same step must carry on.
        Wait(9);
        Assert.Equal(2, Clients.Length);
        Assert.True(Shown("Arrow"));

        Click("Shop");
        Click("Return");
        Assert.Equal(2, Clients.Length);

        DriveTo(ArrowTarget);
        Wait(0.1f);
        int money = GameManager.Money;
        DriveTo(ArrowTarget);
        Wait(3);
        Click("Shop");
        Click("Return");
        Wait(5);
        Assert.True(Shown("Win Panel"));
        int reward = GameManager.Money - money;
        Click("OK");
        Wait(3);
        // The money must not rise again after OK, so the reward is paid only once.
        Assert.Equal(money + reward, GameManager.Money);
    }

    [Fact]
    public void UnconfirmedOrderLapsesAndConfirmWithoutOrderDoesNothing()
    {
        StartAndWaitOrder();
        // Without Confirm, the order must lapse between 9.5 and 10.1 s after it appears.
        Wait(9.5f);
        Assert.True(Shown("Order Info"));
        Wait(0.6f);
        Assert.False(Shown("Order Info"));
        Assert.True(Shown("Red Dot"));

        Click("Confirm");
        Assert.Empty(Clients);
        Assert.False(Shown("Arrow"));
    }

    [Fact]
    public void RestartPauseLoseAndScore()
    {
        Click("Play");
        Program.Drive(200, 200);
        Click("Restart");
        // Restart must put the taxi on one of these two spawn points, within 0.01.
        Assert.Contains(new[] { Vector3.zero, new Vector3(10, 0, -10) }, p => Vector3.Distance(p, Taxi.transform.position) < 0.01f);
        Assert.True(Shown("Red Dot"));

        Heard();
        Click("Pause");
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("[sound] Menu", Heard());
        Click("Resume");
        Assert.Equal(1, Time.timeScale);
        Assert.Contains("[sound] Game", Heard());

        GameManager.Instance.Lose();
        Assert.True(Shown("Lose Panel"));
        Assert.Equal(0, Time.timeScale);
        Program.Drive(200, 200);
        Click("Try Again");
        Assert.False(Shown("Lose Panel"));
        Assert.Equal(1, Time.timeScale);
        // Try Again must bring the taxi back from (200, 200) to within 20 of the origin.
        Assert.True(Taxi.transform.position.magnitude < 20);

        GameManager.Instance.AddScore(25);
        Assert.Equal(3025, GameManager.Money);
        Assert.Equal("3025", Get<Text>("Money").text);
    }
}
