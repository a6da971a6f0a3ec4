/*
 * Drives the menu and garage through button clicks and checks what the player would see and hear:
 * texts, fill bars, shown objects, printed sound lines and saved ints. MenuTests starts from the
 * menu. GarageTests enters the garage in its constructor, so every test there begins on the first
 * car, Classic. The three cars go round in the order Classic, City, Limo, so Next wraps from Limo
 * to Classic and Previous wraps from Classic to Limo.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuTests : Play
{
    [Fact]
    public void MenuStartsWithMusicAndGroundThenPlayOpensTheGarage()
    {
        Assert.Contains("[sound] Menu", Heard());
        Assert.False(Shown("Loading"));
        // Exactly one root object is tagged Location, both here and again after Return, so going
        // back to the menu does not leave a second ground.
        Assert.Single(Engine.RootObjects, g => g.CompareTag("Location"));

        EnterGarage();
        Assert.True(Shown("Shop Panel"));
        Assert.Equal("Classic", Get<Text>("Taxi Name").text);
        Assert.Equal(0.5f, Get<Image>("Available 0").fillAmount, 3);
        Assert.False(Shown("Main Camera"));

        Click("Return");
        Wait(0.1f);
        Assert.True(Shown("MenuManager"));
        Assert.Single(Engine.RootObjects, g => g.CompareTag("Location"));
    }
}

public class GarageTests : Play
{
    public GarageTests() : base(1500) => EnterGarage();

    [Fact]
    public void NextAndPreviousWrapAndShowPriceOrPlay()
    {
        Assert.True(Shown("Play"));
        Assert.False(Shown("Car Price"));
        Assert.Equal("100", GameObject.Find("Price 0").transform.Find("Text").GetComponent<Text>().text);

        Click("Next");
        Assert.Equal("City", Get<Text>("Taxi Name").text);
        Assert.True(Shown("Buy"));
        Assert.False(Shown("Play"));
        Assert.False(Shown("Upgrade 0"));
        Assert.Equal("1000", GameObject.Find("Car Price").transform.Find("Text").GetComponent<Text>().text);
        Assert.Equal(0.7f, Get<Image>("Available 2").fillAmount, 3);
        Assert.Equal(0.1f, Get<Image>("Fill 2").fillAmount, 3);

        Click("Next");
        Click("Next");
        Assert.Equal("Classic", Get<Text>("Taxi Name").text);
        Click("Previous");
        Assert.Equal("Limo", Get<Text>("Taxi Name").text);
    }

    [Fact]
    public void BuyTakesThePriceOnlyWhenMoneyIsEnough()
    {
        Click("Next");
        Click("Next");
        // Heard is called and its result dropped so that the check after Buy sees only that
        // click's sounds.
        Heard();
        Click("Buy");
        Assert.Contains("[sound] NoMoney", Heard());
        Assert.Equal(0, PlayerPrefs.GetInt("Owned 2"));

        Click("Previous");
        Click("Buy");
        string heard = Heard();
        Assert.Contains("[sound] Buy", heard);
        Assert.Contains("[ad] buyitem", heard);
        // The 1500 passed to the base constructor, minus City's price of 1000, leaves 500.
        Assert.Equal(500, GameManager.Money);
        Assert.Equal("500", Get<Text>("Money").text);
        Assert.True(Shown("Play"));
    }

    [Fact]
    public void UpgradeRaisesTheLevelAndPlayGivesTheStats()
    {
        PlayerPrefs.SetInt("Money", 350);
        Click("Upgrade 0");
        Click("Upgrade 0");
        Assert.Equal(2, PlayerPrefs.GetInt("Upgrade 0 0"));
        // Two upgrades take 300 of the 350, leaving 50, which is too little for the third click.
        Assert.Equal(50, GameManager.Money);
        Assert.Equal(0.2f, Get<Image>("Fill 0").fillAmount, 3);
        Heard();
        Click("Upgrade 0");
        Assert.Contains("[sound] NoMoney", Heard());
        Assert.Equal(2, PlayerPrefs.GetInt("Upgrade 0 0"));

        Click("Play");
        var rcc = Taxi.GetComponent<RCCCarControllerV2>();
        Assert.Equal(60, rcc.maxspeed);
        Assert.Equal(900, rcc.engineTorque);
        Assert.Equal(500, rcc.brake);
        Assert.Equal(20, rcc.steerAngle);
        Assert.Equal(4f, rcc.highspeedsteerAngle, 3);
        Assert.True(rcc.canControl && rcc.engineRunning);
    }

    [Fact]
    public void PlayLeavesTheGarageAndShopReturnsToTheSameStep()
    {
        StartAndWaitOrder();
        Assert.True(Shown("Main Camera"));
        Assert.False(Shown("Shop Camera") || Shown("Shop Panel"));
        Assert.Equal(1, Time.timeScale);
        Click("Confirm");
        Transform pickup = ArrowTarget;

        // Opening the shop in the middle of an order must not lose it: after Return the arrow has
        // to aim at the pickup saved above.
        Click("Shop");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Shown("Shop Panel"));
        Assert.False(Shown("Arrow"));
        Click("Return");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Shown("Arrow"));
        Assert.Same(pickup, ArrowTarget);
    }
}
