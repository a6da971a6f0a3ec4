using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the Menu and Game scenes with the game's own components, their serialized fields set as
/// the scene data would set them. Prefabs stay under an inactive "Prefabs" object.
/// </summary>
public static class Scenes
{
    public static void Menu()
    {
        GameObject camera = Go("Main Camera", null, new Vector3(0, 20, -30), "MainCamera");
        Add<Camera>(camera);
        Add<CameraShake>(camera);
        Transform prefabs = Prefabs();
        GameObject location = Go("Location", prefabs, Vector3.zero, "Location");
        Box(location, new Vector3(1000, 2, 1000), new Vector3(0, -1, 0));
        GameObject gbnMenu = Go("GBN Menu", prefabs);
        Add<GBNMenu>(gbnMenu);

        Transform canvas = Go("Canvas").transform;
        Button("Play", canvas, () => LoadingManager.Instance.LoadSceneAsync("Game"));
        GameObject loading = Go("Loading", canvas);
        Add<LoadingManager>(Go("LoadingManager"), ("loadingPanel", loading));
        Add<MenuManager>(Go("MenuManager"), ("loadingPanel", loading), ("locationPrefab", location));
        Add<InitMenuWorld>(Go("InitMenuWorld"), ("objects", new[] { gbnMenu }));
    }

    public static void Game()
    {
        GameObject mainCamera = Go("Main Camera", null, new Vector3(0, 3, -8), "MainCamera");
        Add<Camera>(mainCamera);
        RCCCarCamera rccCamera = Add<RCCCarCamera>(mainCamera);
        Transform preview = Go("Preview Point", null, new Vector3(2000, 0, 2000)).transform;
        GameObject shopCamera = Go("Shop Camera", null, preview.position + new Vector3(0, 2, -8));
        Add<Camera>(shopCamera);
        Transform prefabs = Prefabs();

        Transform canvas = Go("Canvas").transform;
        Text money = Text("Money", canvas);
        Transform shop = Go("Shop Panel", canvas).transform;
        Button("Previous", shop, () => Storage.Instance.ShowPrevious());
        Button("Next", shop, () => Storage.Instance.ShowNext());
        GameObject buy = Button("Buy", shop, () => Storage.Instance.BuyTaxi());
        GameObject play = Button("Play", shop, () => GameManager.Instance.ButtonShopPlay());
        Button("Return", shop, () => GameManager.Instance.ButtonShopReturn());
        GameObject carPrice = Go("Car Price", shop);
        Text("Text", carPrice.transform);
        Text taxiName = Text("Taxi Name", shop);
        var bars = new Bar[4];
        for (int i = 0; i < bars.Length; i++)
        {
            int slot = i;
            GameObject bar = Go("Bar " + i, shop);
            Image available = Image("Available " + i, bar.transform);
            Image fill = Image("Fill " + i, bar.transform);
            GameObject upgrade = Button("Upgrade " + i, bar.transform, () => Storage.Instance.Upgrade(slot));
            Text price = Text("Text", Go("Price " + i, bar.transform).transform);
            bars[i] = Add<Bar>(bar, ("availableImage", available), ("fillImage", fill), ("buyButton", upgrade), ("priceText", price));
        }

        Transform control = Go("Control Panel", canvas).transform;
        Button("Shop", control, () => GameManager.Instance.ButtonShopOpen());
        Button("Restart", control, () => GameManager.Instance.ButtonRestart());
        Button("Pause", control, () => Pause(true));
        Button("Resume", control, () => Pause(false));

        Transform order = Go("Order Panel", canvas).transform;
        GameObject redDot = Blinking("Red Dot", order);
        GameObject orderInfo = Blinking("Order Info", order);
        Text("Text", orderInfo.transform);
        Button("Confirm", order, () => GameManager.Instance.ButtonConfirmOrder());
        GameObject orderArrow = Go("Order Arrow", order);
        Image arrowImage = Image("Arrow", order);
        Arrow2D arrow = Add<Arrow2D>(arrowImage.gameObject);

        GameObject win = Go("Win Panel", canvas);
        Text winText = Text("Win Text", win.transform);
        Button("OK", win.transform, () =>
        {
            win.SetActive(false);
            Pause(false);
        });
        GameObject lose = Go("Lose Panel", canvas);
        Button("Try Again", lose.transform, () =>
        {
            lose.SetActive(false);
            GameManager.Instance.ButtonRestart();
            Pause(false);
        });
        GameObject loading = Go("Loading", canvas);
        win.SetActive(false);
        lose.SetActive(false);
        loading.SetActive(false);

        Transform spawns = Go("Spawn Points").transform;
        Go("Spawn Point 0", spawns);
        Go("Spawn Point 1", spawns, new Vector3(10, 0, -10));
        Transform picks = Go("Pick Points").transform;
        string[] streets = { "Main street", "Oak avenue", "Park street", "River avenue", "Hill street", "Lake avenue" };
        Vector3[] spots = { new Vector3(0, 0, 60), new Vector3(120, 0, 60), new Vector3(120, 0, -80), new Vector3(0, 0, -80), new Vector3(-120, 0, -80), new Vector3(-120, 0, 60) };
        for (int i = 0; i < spots.Length; i++)
        {
            GameObject point = Go("Pick Point " + i, picks, spots[i]);
            Add<PickDrop>(point, ("address", (12 + i) + ", " + streets[i]));
            Box(point, new Vector3(6, 4, 6), Vector3.zero, true);
        }

        Transform waypointContainer = Go("Waypoints").transform;
        var waypoints = new Waypoint[8];
        for (int i = 0; i < waypoints.Length; i++)
        {
            waypoints[i] = WaypointAt("Waypoint " + i, waypointContainer, Quaternion.Euler(0, -45 * i, 0) * new Vector3(100, 0, 0));
        }
        Waypoint deadEnd = WaypointAt("Dead End", null, new Vector3(150, 0, 0));
        for (int i = 0; i < waypoints.Length; i++) waypoints[i].neighbours = new[] { waypoints[(i + 1) % waypoints.Length] };
        waypoints[0].neighbours = new[] { waypoints[1], deadEnd };
        deadEnd.neighbours = new Waypoint[0];
        Box(Go("Brake Zone", null, new Vector3(-35, 0, 92), "BrakeZone"), new Vector3(20, 4, 20), new Vector3(0, 1, 0), true);
        GameObject emergency = Go("Emergency Brakes", null, new Vector3(-40, 0, 20));
        Box(emergency, new Vector3(10, 4, 10), new Vector3(0, 1, 0), true);
        Add<EmergencyBrakesTrigger>(emergency);
        Add<TestActivator>(Go("TestActivator"), ("testObjects", new[] { Go("Test Cube", null, new Vector3(0, 1, 30)) }));

        Add<LoadingManager>(Go("LoadingManager"), ("loadingPanel", loading));
        Add<Storage>(Go("Storage"),
            ("taxiPrefabs", new[] { Taxi("Yellow Cab", prefabs, 0, 0, 5, "Classic"), Taxi("City Cab", prefabs, 1000, 1, 7, "City"), Taxi("Limo Cab", prefabs, 5000, 2, 10, "Limo") }),
            ("previewSpawnpoint", preview), ("buyButton", buy), ("playButton", play), ("carPrice", carPrice), ("taxiName", taxiName), ("bars", bars),
            ("upgradePrices", new[] { "Speed", "Brakes", "Steering", "Earnings" }.Select(n => new Storage.UpgradePrices { name = n, prices = Enumerable.Range(1, 10).Select(l => l * 100).ToArray() }).ToArray()),
            ("maxUpgradeLevel", 10));
        Add<GameManager>(Go("GameManager"),
            ("mainCamera", mainCamera), ("shopCamera", shopCamera), ("shopPanel", shop.gameObject), ("controlPanel", control.gameObject),
            ("orderPanel", order.gameObject), ("winPanel", win), ("losePanel", lose), ("redDot", redDot), ("orderInfoPanel", orderInfo),
            ("orderArrow", orderArrow), ("moneyText", money), ("winText", winText), ("arrow", arrow),
            ("mapMarkPassenger", Go("Passenger Mark", prefabs)), ("mapMarkDestination", Go("Destination Mark", prefabs)),
            ("heartsEffect", Go("Hearts Effect", prefabs)), ("magicEffect", Go("Magic Effect", prefabs)), ("targetEffect", Go("Target Effect", prefabs)),
            ("orderExpireTime", 10f), ("nextClientRangeMin", 0f), ("nextClientRangeMax", 1000f), ("tripRangeMin", 50f), ("tripRangeMax", 300f),
            ("rccCarCamera", rccCamera), ("spawnPoints", new[] { spawns.GetChild(0), spawns.GetChild(1) }),
            ("civilianPrefabs", new[] { "Man 0", "Man 1", "Man 2", "Man 3", "Woman 0", "Woman 1", "Woman 2", "Woman 3" }.Select(n => Civilian(n, prefabs)).ToArray()),
            ("pickPointsContainer", picks));
        Add<TrafficManager>(Go("TrafficManager"), ("waypointContainer", waypointContainer), ("civilianCarPrefabs", new[] { CivilianCar(prefabs) }),
            ("carsMaxCount", 6), ("removeCarsRadius", 200f), ("minSpawnRadius", 50f), ("clearCarsDelay", 3f), ("spawnCarsDelay", 1f));
    }

    /// <summary>The Pause and Resume buttons, and the panels' buttons that resume play.</summary>
    private static void Pause(bool pause)
    {
        GameManager.Instance.SetPause(pause);
        GameManager.Instance.PlayMusic(pause);
    }

    private static GameObject Taxi(string name, Transform prefabs, int price, int min, int max, string shopName)
    {
        GameObject taxi = Go(name, prefabs);
        Add<Rigidbody>(taxi, ("mass", 1000f));
        Box(taxi, new Vector3(2, 1.5f, 4.5f), new Vector3(0, 0.75f, 0));
        Add<RCCCarControllerV2>(taxi);
        Wheels(taxi);
        Add<Car>(taxi, ("upgrades", new[] { "Speed", "Brakes", "Steering", "Earnings" }.Select(n => new Car.Feature { name = n, min = min, max = max }).ToArray()),
            ("price", price), ("nameInShop", shopName));
        return taxi;
    }

    private static GameObject CivilianCar(Transform prefabs)
    {
        GameObject car = Go("Civilian Car", prefabs);
        Add<Rigidbody>(car, ("mass", 1000f));
        Box(Go("Body", car.transform), new Vector3(2, 1.5f, 4.5f), new Vector3(0, 0.75f, 0));
        Go("COM", car.transform, new Vector3(0, 0.3f, 0));
        WheelCollider[] colliders = Wheels(car);
        Add<CivilianCar>(car, ("FL_Wheel", colliders[0].transform.GetChild(0)), ("FR_Wheel", colliders[1].transform.GetChild(0)),
            ("RL_Wheel", colliders[2].transform.GetChild(0)), ("RR_Wheel", colliders[3].transform.GetChild(0)),
            ("FL_WheelCollider", colliders[0]), ("FR_WheelCollider", colliders[1]), ("RL_WheelCollider", colliders[2]), ("RR_WheelCollider", colliders[3]));
        return car;
    }

    /// <summary>Four wheel colliders, front left, front right, rear left, rear right, each with its wheel model.</summary>
    private static WheelCollider[] Wheels(GameObject car)
    {
        string[] names = { "FL", "FR", "RL", "RR" };
        return names.Select((n, i) =>
        {
            GameObject wheel = Go(n + " Collider", car.transform, new Vector3(i % 2 == 0 ? -0.9f : 0.9f, 0.35f, i < 2 ? 1.4f : -1.4f));
            Go(n + " Wheel", wheel.transform);
            return Add<WheelCollider>(wheel);
        }).ToArray();
    }

    private static GameObject Civilian(string name, Transform prefabs)
    {
        GameObject civilian = Go(name, prefabs);
        Add<Animator>(civilian);
        Add<Civilian>(civilian);
        Add<Rigidbody>(civilian, ("mass", 70f));
        Box(civilian, new Vector3(0.5f, 1.8f, 0.5f), new Vector3(0, 0.9f, 0));
        Box(Go("Trigger", civilian.transform), new Vector3(1.5f, 2, 1.5f), new Vector3(0, 1, 0), true);
        return civilian;
    }

    private static Waypoint WaypointAt(string name, Transform parent, Vector3 position)
    {
        GameObject point = Go(name, parent, position);
        Box(point, new Vector3(8, 4, 8), new Vector3(0, 1, 0), true);
        return Add<Waypoint>(point);
    }

    private static GameObject Blinking(string name, Transform parent)
    {
        Image image = Image(name, parent);
        Add<BlinkUI>(image.gameObject, ("blinkingUiComponents", new MaskableGraphic[] { image }));
        return image.gameObject;
    }

    private static Transform Prefabs()
    {
        GameObject prefabs = Go("Prefabs");
        prefabs.SetActive(false);
        return prefabs.transform;
    }

    private static GameObject Go(string name, Transform parent = null, Vector3 position = default, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>Adds a component and sets its fields by name, private [SerializeField] ones too.</summary>
    private static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component, new()
    {
        T component = go.AddComponent<T>();
        foreach (var (field, value) in fields)
        {
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }

    private static void Box(GameObject go, Vector3 size, Vector3 center, bool trigger = false)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        box.isTrigger = trigger;
    }

    /// <summary>A button with its click sound, wired as the scene's onClick entries would be.</summary>
    private static GameObject Button(string name, Transform parent, UnityAction onClick)
    {
        GameObject go = Go(name, parent);
        go.AddComponent<Button>().onClick.AddListener(onClick);
        go.AddComponent<ClickSound>();
        return go;
    }

    private static Text Text(string name, Transform parent) => Go(name, parent).AddComponent<Text>();

    private static Image Image(string name, Transform parent) => Go(name, parent).AddComponent<Image>();
}
