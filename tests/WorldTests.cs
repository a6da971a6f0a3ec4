/*
 * Tests for traffic, pedestrians, sound and UI. Each class starts a fresh game through Play and
 * checks the results by waiting frames. The traffic tests read the cars from the one root object
 * whose name starts with "Civilian Cars".
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TrafficTests : Play
{
    /// <summary>
    /// Every traffic test starts after Play has been clicked from the garage, so the taxi is in the
    /// world.
    /// </summary>
    public TrafficTests()
    {
        EnterGarage();
        Click("Play");
    }

    /// <summary>
    /// Single throws unless exactly one root object matches, and that object's name carries the car
    /// count, as the first test checks.
    /// </summary>
    private static Transform CarsParent => Engine.RootObjects.Single(g => g.name.StartsWith("Civilian Cars")).transform;
    private static CivilianCar[] Cars => CarsParent.gameObject.GetComponentsInChildren<CivilianCar>();
    private static Waypoint Waypoint(string name) => GameObject.Find(name).GetComponent<Waypoint>();
    private static float Speed(CivilianCar car) => car.GetComponent<Rigidbody>().velocity.magnitude;

    [Fact]
    public void CarsSpawnAroundThePlayerAndFarUpsideDownOrLostCarsGo()
    {
        Wait(2.5f);
        Assert.InRange(Cars.Length, 2, 6);
        Assert.Equal("Civilian Cars (" + Cars.Length + ")", CarsParent.name);
        // Spawned cars must lie 50 to 200 from the taxi, and the count must not exceed 6 for the
        // next 8 s.
        Assert.All(Cars, c => Assert.InRange(Vector3.Distance(c.transform.position, Taxi.transform.position), 50, 200));
        Assert.False(Until(() => Cars.Length > 6, 8));

        CivilianCar far = Cars[0], flipped = Cars[1], lost = Cars[2];
        far.transform.position = new Vector3(500, 0, 500);
        flipped.transform.rotation = Quaternion.Euler(0, 0, 180);
        // Moving a car onto the "Dead End" waypoint must remove it within 0.1 s. Destroyed Unity
        // objects compare equal to null, which these asserts rely on.
        lost.currentWaypoint = Waypoint("Dead End");
        lost.transform.position = lost.currentWaypoint.transform.position;
        Wait(0.1f);
        Assert.True(lost == null);
        // A car 500 away must go within 3.1 s, and an upside-down one within 8.1 s.
        Assert.True(Until(() => far == null, 3.1f));
        Assert.True(Until(() => flipped == null, 8.1f));
    }

    [Fact]
    public void CarsDriveToWaypointsSlowInBrakeZoneAndStopBehindObstacle()
    {
        Wait(3.5f);
        // Deactivating the manager stops its updates for the rest of the test, and the other cars
        // are destroyed, so only the chosen car moves.
        Object.FindObjectOfType<TrafficManager>().gameObject.SetActive(false);
        // First throws if no car heads to a waypoint with a single neighbour.
        CivilianCar car = Cars.First(c => c.currentWaypoint.neighbours.Length == 1);
        foreach (CivilianCar other in Cars.Where(c => c != car)) Object.Destroy(other.gameObject);
        Waypoint first = car.currentWaypoint;
        Assert.True(Until(() => car.currentWaypoint != first, 20));

        // Heading to Waypoint 3 at speed 20 from here must slow the car below 16 within 0.5 s.
        Place(car, new Vector3(-25, 0, 96), Waypoint("Waypoint 3"), 20);
        Wait(0.5f);
        Assert.True(Speed(car) < 16);

        Place(car, new Vector3(0, 0, 40), Waypoint("Waypoint 2"), 0);
        // With the taxi at z 46 in front of a car starting at z 40, the car must stop within 3 s
        // and stay at or before z 43.75.
        Program.Drive(0, 46);
        Wait(3);
        Assert.True(Speed(car) < 0.1f);
        Assert.InRange(car.transform.position.z, 40, 43.75f);
    }

    /// <summary>
    /// The rotation is set before the velocity because the velocity uses the new forward. The
    /// waypoint is set last.
    /// </summary>
    private static void Place(CivilianCar car, Vector3 position, Waypoint target, float speed)
    {
        car.transform.position = position;
        car.transform.rotation = Quaternion.LookRotation(target.transform.position - position);
        car.GetComponent<Rigidbody>().velocity = car.transform.forward * speed;
        car.currentWaypoint = target;
    }

    [Fact]
    public void EmergencyBrakesStopAndPushThePlayerBack()
    {
        // With 800 torque on every wheel, the taxi's move to z 20 must be cut back to 19.5 within
        // 0.04 s. The brake must zero the velocity and all torques, play "Brakes" and push the
        // taxi below z 12.75 within a second.
        WheelCollider[] wheels = Taxi.GetComponentsInChildren<WheelCollider>();
        foreach (WheelCollider wheel in wheels) wheel.motorTorque = 800;
        Program.Drive(-40, 20);
        Heard();
        Wait(0.04f);
        Assert.Equal(19.5f, Taxi.transform.position.z, 2);
        Assert.Equal(Vector3.zero, Taxi.GetComponent<Rigidbody>().velocity);
        Assert.All(wheels, w => Assert.Equal(0, w.motorTorque));
        Assert.Contains("[sound] Brakes", Heard());
        Wait(1);
        Assert.True(Taxi.transform.position.z < 12.75f);
    }
}

/// <summary>
/// There is no starting money, and the test enters the garage itself.
/// </summary>
public class PedestrianTests : Play
{
    [Fact]
    public void SitBoardsOnTouchOrAfterFiveSecondsAndMoveOutWalksAway()
    {
        EnterGarage();
        StartAndWaitOrder();
        Click("Confirm");
        // The waiting client is the one standing within 0.01 of the arrow target, and the rider is
        // the other one.
        Civilian waiting = Clients.Single(c => Vector3.Distance(c.transform.position, ArrowTarget.position) < 0.01f).GetComponent<Civilian>();
        Civilian rider = Clients.Single(c => c != waiting.gameObject).GetComponent<Civilian>();

        int waited = 0, rode = 0;
        waiting.RegisterPickedUpCallback(() => waited++);
        Vector3 start = waiting.transform.position;
        // Sent toward a point 100 away, the client runs about 3 units in the first second. After
        // 5.1 s it must board anyway, with the callback called once and the object deactivated.
        waiting.Sit(start + new Vector3(100, 0, 0));
        Wait(1);
        Assert.True(waiting.GetComponent<Animator>().GetBool("Run"));
        Assert.Equal(start.x + 3, waiting.transform.position.x, 1);
        Wait(4.1f);
        Assert.Equal(1, waited);
        Assert.False(waiting.gameObject.activeSelf);

        rider.RegisterPickedUpCallback(() => rode++);
        // Touching the taxi boards the rider at once, and the callback must not fire again during
        // the next 5 s.
        rider.Sit(Taxi.transform.position);
        Wait(0.1f);
        Program.Drive(rider.transform.position.x + 1, rider.transform.position.z);
        Wait(0.1f);
        Assert.Equal(1, rode);
        Assert.False(rider.gameObject.activeSelf);
        Wait(5);
        Assert.Equal(1, rode);

        Vector3 taxi = Taxi.transform.position;
        // MoveOut reactivates the rider about 1.5 to the side of the taxi. It walks to the point
        // within 5 s and is destroyed between 4.8 and 5.3 s later.
        rider.MoveOut(taxi + new Vector3(6, 0, 0));
        Assert.True(rider.gameObject.activeSelf);
        Assert.InRange(rider.transform.position.x, taxi.x + 1.4f, taxi.x + 1.6f);
        Assert.True(Until(() => Vector3.Distance(rider.transform.position, taxi + new Vector3(6, 0, 0)) < 0.6f, 5));
        Wait(4.8f);
        Assert.True(rider != null);
        Assert.True(Until(() => rider == null, 0.5f));
    }
}

public class SoundTests : Play
{
    [Fact]
    public void MusicRestartsOnlyWhenNeededAndOneShotsAreCapped()
    {
        AudioSource music = Get<AudioSource>("AudioManager");
        Heard();
        // Only "Game" may print here. Repeating the playing track only changes the volume, and
        // after StopMusic the same track prints again.
        AudioManager.PlayMusic("Menu");
        AudioManager.PlayMusic("Game", 0.3f);
        Assert.Equal(0.3f, music.volume);
        AudioManager.PlayMusic("Game", 0.8f);
        Assert.Equal(0.8f, music.volume);
        Assert.Equal("[sound] Game (loop)\n", Heard());
        AudioManager.StopMusic();
        AudioManager.PlayMusic("Game");
        Assert.Equal("[sound] Game (loop)\n", Heard());

        // Four calls in one frame must print only three "Buy" lines.
        for (int i = 0; i < 4; i++) AudioManager.PlaySound("Buy");
        Assert.Equal(3, Heard().Split('\n').Count(l => l == "[sound] Buy"));
        // A positioned sound prints its coordinates with two decimals and creates a
        // "TempAudioSource" object that is gone within 1.1 s.
        AudioManager.PlaySound("Buy", new Vector3(1, 2, 3));
        AudioManager.PlaySound("Click", 1f, 1f);
        Assert.Equal("[sound] Buy at (1.00, 2.00, 3.00)\n[sound] Click\n", Heard());
        Assert.True(Shown("TempAudioSource"));
        Wait(1.1f);
        Assert.False(Shown("TempAudioSource"));

        // An unknown sound name must print a line starting with "Error: ".
        AudioManager.PlaySound("Nope");
        Assert.StartsWith("Error: ", Heard());
        Click("Play");
        Assert.Contains("[sound] Click", Heard());
    }
}

public class UiTests : Play
{
    [Fact]
    public void BlinkArrowShakeAndSceneHelpers()
    {
        Assert.True(Shown("GBN Menu(Clone)"));
        Transform camera = GameObject.Find("Main Camera").transform;
        Vector3 origin = camera.position;
        // The camera must move from its start but never by more than 0.5001 within 5 s.
        Assert.False(Until(() => Vector3.Distance(camera.position, origin) > 0.5001f, 5));
        Assert.NotEqual(origin, camera.position);

        EnterGarage();
        Assert.False(Shown("Test Cube"));
        Click("Play");
        Image dot = Get<Image>("Red Dot");
        // The dot must toggle within each 0.6 s window. After IsBlinking is set to false, it must
        // be enabled and stay so for a second.
        Assert.True(Until(() => !dot.enabled, 0.6f));
        Assert.True(Until(() => dot.enabled, 0.6f));
        Assert.True(Until(() => !dot.enabled, 0.6f));
        dot.GetComponent<BlinkUI>().IsBlinking = false;
        Assert.True(dot.enabled);
        Assert.False(Until(() => !dot.enabled, 1));

        Program.Drive(Taxi.transform.position.x + 10, Taxi.transform.position.z);
        Wait(0.1f);
        Transform arrow = GameObject.Find("Order Panel").transform.Find("Arrow");
        arrow.gameObject.SetActive(true);
        arrow.GetComponent<Arrow2D>().target = new GameObject("Target").transform;
        // With the target 50 ahead of the camera on z, the arrow's local right axis must turn to
        // point up, to three decimals.
        arrow.GetComponent<Arrow2D>().target.position = Camera.main.transform.position + new Vector3(0, 0, 50);
        Wait(0.1f);
        Vector3 pointing = arrow.localRotation * Vector3.right;
        Assert.Equal(1, pointing.y, 3);
    }
}
