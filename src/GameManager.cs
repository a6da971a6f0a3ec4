/*
 * Runs the taxi game as a state machine that loops through Patrol, GotOrder, MoveToClient,
 * MoveToDest and Drop, with Shop reachable from any of them. Start collects the pickup points,
 * snaps them to the ground and hides them, then spawns the taxi and opens the shop. Patrol waits a
 * random 4 to 15 seconds. GotOrder then picks a pickup point and a drop point within distance
 * bands and gives the player orderExpireTime seconds to confirm. The Pickup event moves the trip
 * forward stage by stage, and Win pays a distance-based reward into the PlayerPrefs-backed Money.
 * prevState records where closing the shop returns to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Gamelogic.Extensions;
using System.Linq;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// None is never registered with the state machine; it only marks in prevState that the shop
    /// was opened at game start.
    /// </summary>
    enum State { Patrol, GotOrder, MoveToClient, MoveToDest, Drop, Shop, None }

    [SerializeField]
    private GameObject mainCamera;
    [SerializeField]
    private GameObject shopCamera;
    [SerializeField]
    private GameObject shopPanel;
    [SerializeField]
    private GameObject controlPanel;
    [SerializeField]
    private GameObject orderPanel;
    [SerializeField]
    private GameObject winPanel;
    [SerializeField]
    private GameObject losePanel;
    [SerializeField]
    private GameObject redDot;
    [SerializeField]
    private GameObject orderInfoPanel;
    [SerializeField]
    private GameObject orderArrow;
    [SerializeField]
    private Text moneyText;
    [SerializeField]
    private Text winText;
    [SerializeField]
    private Arrow2D arrow;
    [SerializeField]
    private GameObject mapMarkPassenger;
    [SerializeField]
    private GameObject mapMarkDestination;
    [SerializeField]
    private GameObject heartsEffect;
    [SerializeField]
    private GameObject magicEffect;
    [SerializeField]
    private GameObject targetEffect;

    [Header("Order parameters")]
    [SerializeField]
    private float orderExpireTime = 10;
    [SerializeField]
    private float nextClientRangeMin;
    [SerializeField]
    private float nextClientRangeMax = 1000;
    [SerializeField]
    private float tripRangeMin = 50;
    [SerializeField]
    private float tripRangeMax = 300;

    [Header("Player")]
    [SerializeField]
    private RCCCarCamera rccCarCamera;
    /// <summary>
    /// Random starting poses, used for the first taxi and by ButtonRestart.
    /// </summary>
    [SerializeField]
    private Transform[] spawnPoints;

    [Header("Collections")]
    [SerializeField]
    private GameObject[] civilianPrefabs;
    [SerializeField]
    private Transform pickPointsContainer;
    /// <summary>
    /// Children of pickPointsContainer; any of them can serve as a pickup or a drop point, so each
    /// needs a PickDrop component for its address.
    /// </summary>
    private Transform[] pickupPoints;

    private GameObject currentTaxiGo;
    /// <summary>
    /// The state that was active when the shop opened; ButtonShopReturn and ButtonShopPlay resume
    /// it.
    /// </summary>
    private State prevState;

    /// <summary>
    /// Kept so that entering the shop or restarting can stop these timers before new ones start.
    /// </summary>
    private IEnumerator waitingOrderCoroutine;
    private IEnumerator waitingConfirmationCoroutine;

    private Transform pickPointTransform;
    private Transform dropPointTransform;

    /// <summary>
    /// Remembered so that PlayMusic can resume the same track after a pause during MoveToDest.
    /// </summary>
    private string currentTripMusic;

    //Static instance
    private static GameManager instance;
    private StateMachine<State> state;



    /// <summary>
    /// The balance is stored in PlayerPrefs under "Money", so it persists between sessions. The
    /// setter also refreshes the on-screen text, which needs a GameManager reachable through
    /// Instance.
    /// </summary>
    public static int Money
    {
        get
        {
            return PlayerPrefs.GetInt("Money", 0);
        }
        set
        {
            PlayerPrefs.SetInt("Money", value);
            Instance.moneyText.text = value.ToString();
        }
    }

    public static GameManager Instance
    {
        // инициализация свойства
        get
        {
            // если экземпляр не существует
            // находим его
            if (instance == null)
            {
                instance = FindObjectOfType<GameManager>();
            }
            return instance;
        }
    }


    /// <summary>
    /// While the component is enabled, the Pickup events raised by PickDrop drive the trip stages;
    /// OnDisable removes the same handler.
    /// </summary>
    private void OnEnable()
    {
        EventManager.StartListening("Pickup", OnPickDropClient);
    }

    private void OnDisable()
    {
        EventManager.StopListening("Pickup", OnPickDropClient);
    }

    // Use this for initialization
    void Start()
    {
        // Shows the saved balance without going through the setter, so PlayerPrefs is not written
        // here.
        moneyText.text = Money.ToString();

        //получаем все точки
        pickupPoints = new Transform[pickPointsContainer.childCount];
        for (int i = 0; i < pickupPoints.Length; i++)
        {
            pickupPoints[i] = pickPointsContainer.GetChild(i);
            RaycastHit hitInfo;
            // Casts a ray down from 200 units above each point and, on a hit, places the point
            // 0.25 above the surface. Points end up on the ground whatever height they were placed
            // at; a point with nothing below it keeps its position.
            if (Physics.Raycast(pickupPoints[i].position + Vector3.up*200, Vector3.down, out hitInfo))
            {
                pickupPoints[i].transform.position = hitInfo.point + Vector3.up * 0.25f;
            }
            // Every point starts hidden; only the active trip's pickup or drop point is switched
            // on.
            pickupPoints[i].gameObject.SetActive(false);
        }

        // Each state gets a start callback. Only Shop also has an end callback, passed after the
        // null update slot; it restores cameras, panels, taxi control and time scale whenever Shop
        // is left.
        state = new StateMachine<State>();
        state.AddState(State.Patrol, OnPatrolStart);
        state.AddState(State.GotOrder, OnGotOrderStart);
        state.AddState(State.MoveToClient, OnMoveToClientStart);
        state.AddState(State.MoveToDest, OnMoveToDestStart);
        state.AddState(State.Drop, OnDropStart);
        state.AddState(State.Shop, OnShopStart, null, OnShopEnd);

        // Spawns the taxi before entering Shop, so OnShopStart has a car to freeze.
        UpdateTaxi();

        // With None recorded, ButtonShopReturn loads the Menu scene and ButtonShopPlay falls back
        // to Patrol.
        prevState = State.None;

        //старт - Shop state
        state.CurrentState = State.Shop;
    }

    // Update is called once per frame
    void Update()
    {
        // No state registers an update callback; transitions come from coroutines, button handlers
        // and the Pickup event.
        state.Update();
    }

    #region ShopState
    private void OnShopStart()
    {
        mainCamera.SetActive(false);
        shopCamera.SetActive(true);
        shopPanel.SetActive(true);
        controlPanel.SetActive(false);
        orderPanel.SetActive(false);
        arrow.gameObject.SetActive(false);

        // Freezes the driving taxi so it cannot move while the shop preview is shown.
        EnableTaxiModel(false);
        Storage.Instance.UpdateShop();

        // Pending order and confirmation timers are stopped; leaving the shop reruns the state's
        // start, which begins new ones.
        if (waitingOrderCoroutine != null)
        {
            StopCoroutine(waitingOrderCoroutine);
        }
        if (waitingConfirmationCoroutine != null)
        {
            StopCoroutine(waitingConfirmationCoroutine);
        }
        // A time scale of 0 also holds WaitForSeconds waits such as Win's, which resume once the
        // shop restores normal time.
        SetPause(true);
        
        AudioManager.PlayMusic("Menu");
    }

    private void OnShopEnd()
    {
        // Reverses every step of OnShopStart, so whatever state comes next starts with the
        // gameplay camera and a drivable taxi.
        mainCamera.SetActive(true);
        shopCamera.SetActive(false);
        shopPanel.SetActive(false);
        controlPanel.SetActive(true);
        orderPanel.SetActive(true);
        EnableTaxiModel();

        SetPause(false);

        // Only the preview instances are hidden; the driving taxi is a separate clone made by
        // UpdateTaxi.
        Storage.Instance.HideCars();
    }

#endregion

    #region PatrolState
    private void OnPatrolStart()
    {
        Debug.Log("Ожидание заказа.");
        // Clears the previous trip's clients and points, so a restart, a failed order or a
        // finished trip all begin the wait from the same scene.
        if (client1 != null)
        {
            Destroy(client1);
        }
        if (client2 != null)
        {
            Destroy(client2);
        }

        if (pickPointTransform != null)
        {
            pickPointTransform.gameObject.SetActive(false);
        }
        if (dropPointTransform != null)
        {
            dropPointTransform.gameObject.SetActive(false);
        }

        //ждём заказ
        float delay = UnityEngine.Random.Range(4.0f, 15.0f);
        // The delay is uniform between 4 and 15 seconds of scaled time; the enumerator is stored
        // so that it can be stopped.
        waitingOrderCoroutine = MakeOrder(delay);
        StartCoroutine(waitingOrderCoroutine);

        //Индикатор наличия заказа
        orderInfoPanel.SetActive(false);
        redDot.SetActive(true);
        redDot.GetComponent<BlinkUI>().IsBlinking = true;

        //Стрелка на точку
        arrow.gameObject.SetActive(false);
        orderArrow.SetActive(false);

        AudioManager.PlayMusic("Game");
    }

    IEnumerator MakeOrder(float delay)
    {
        yield return new WaitForSeconds(delay);
        state.CurrentState = State.GotOrder;
    }

    #endregion

    #region GotOrderState
    private void OnGotOrderStart()
    {
        Debug.Log("Формирование заказа");

        // Формирование заказов
        // Находим стартовые точки
        List<Transform> sortedPickupPoints = pickupPoints.ToList();
        // Sorting nearest-first from the taxi makes the in-band points one contiguous index range.
        sortedPickupPoints.Sort(new DistanceComparer(currentTaxiGo.transform.position));

        int pointIndexRangeMin = -1;
        int pointIndexRangeMax = -1;
        for (int i = 0; i < sortedPickupPoints.Count; i++)
        {
            // pointIndexRangeMin is the first point beyond nextClientRangeMin; pointIndexRangeMax
            // becomes the last point from there on within nextClientRangeMax. Squared distances
            // avoid square roots.
            if (pointIndexRangeMin < 0 && (sortedPickupPoints[i].position - currentTaxiGo.transform.position).sqrMagnitude > nextClientRangeMin * nextClientRangeMin)
            {
                pointIndexRangeMin = i;
            }
            if (pointIndexRangeMin > -1 && (sortedPickupPoints[i].position - currentTaxiGo.transform.position).sqrMagnitude < nextClientRangeMax * nextClientRangeMax)
            {
                pointIndexRangeMax = i;
            }
        }

        //Проверим, нашли ли точки
        if (pointIndexRangeMin < 0 || pointIndexRangeMax < 0)
        {
            Debug.Log("Не найдена подходящая стартовая точка для заказа");
            state.CurrentState = State.Patrol;
            return;
        }

        //Получили диапазон индексов точек для назначения пассажира
        //Выбираем случайную точку для подбора пассажира
        pickPointTransform = sortedPickupPoints[Random.Range(pointIndexRangeMin, pointIndexRangeMax + 1)];

        //Находим конечные точки
        sortedPickupPoints.Sort(new DistanceComparer(pickPointTransform.position));
        pointIndexRangeMin = -1;
        pointIndexRangeMax = -1;
        for (int i = 0; i < sortedPickupPoints.Count; i++)
        {
            if (pointIndexRangeMin < 0 && (sortedPickupPoints[i].position - pickPointTransform.position).sqrMagnitude > tripRangeMin * tripRangeMin)
            {
                pointIndexRangeMin = i;
            }
            if (pointIndexRangeMin > -1 && (sortedPickupPoints[i].position - pickPointTransform.position).sqrMagnitude < tripRangeMax * tripRangeMax)
            {
                pointIndexRangeMax = i;
            }
        }

        //Проверим, нашли ли точки
        if (pointIndexRangeMin < 0 || pointIndexRangeMax < 0)
        {
            Debug.Log("Не найдена подходящая конечная точка для заказа");
            state.CurrentState = State.Patrol;
            return;
        }
        //Получили диапазон индексов точек для назначения пассажира
        //Выбираем случайную точку для назначения
        dropPointTransform = sortedPickupPoints[Random.Range(pointIndexRangeMin, pointIndexRangeMax + 1)];

        AudioManager.PlaySound("GotOrder");

        Debug.Log("Получен заказ");
        //Подтверждаем заказ в течение секунд
        waitingConfirmationCoroutine = WaitingConfirmation();
        StartCoroutine(waitingConfirmationCoroutine);

        //Стрелка к координатам клиента
        orderArrow.SetActive(true);

        //Индикатор наличия заказа
        redDot.SetActive(false);
        orderInfoPanel.SetActive(true);
        orderInfoPanel.GetComponent<BlinkUI>().IsBlinking = true;
        // Reads the address from each point's PickDrop component for the order panel.
        orderInfoPanel.GetComponentInChildren<Text>().text = "From: " + pickPointTransform.GetComponent<PickDrop>().address + "\nTo: " + dropPointTransform.GetComponent<PickDrop>().address;

    }

    /// <summary>
    /// Reentering GotOrder from the shop reruns OnGotOrderStart, which picks new points and starts
    /// this countdown again.
    /// </summary>
    IEnumerator WaitingConfirmation()
    {
        yield return new WaitForSeconds(orderExpireTime);
        Debug.Log("Заказ не принят");
        state.CurrentState = State.Patrol;
    }
    #endregion

    #region MoveToClientState
    /// <summary>
    /// client1 waits at the pickup point and client2 at the drop point. Both survive shop visits
    /// and are destroyed at Patrol start, on restart, or after the drop.
    /// </summary>
    GameObject client1;
    GameObject client2;
    private void OnMoveToClientStart()
    {
        Debug.Log("Принят заказ - направляемся к клиенту");
        // Stops the countdown so that an accepted order cannot expire.
        if (waitingConfirmationCoroutine != null)
        {
            StopCoroutine(waitingConfirmationCoroutine);
        }

        //генерируем клиентов: случайные мужчина или женщина
        // Back from the shop, this trip's clients are already out.
        if (client1 == null)
        {
            // Indexes 0 to 3 go with the animator's Male flag set and 4 to 7 with it cleared, so
            // civilianPrefabs needs at least eight entries and the two clients always come from
            // opposite groups.
            bool male = UnityEngine.Random.Range(0, 2) != 0;
            client1 = Instantiate(civilianPrefabs[male ? Random.Range(0, 4) : Random.Range(4, 8)], pickPointTransform.position, pickPointTransform.rotation);
            client2 = Instantiate(civilianPrefabs[male ? Random.Range(4, 8) : Random.Range(0, 4)], dropPointTransform.position, dropPointTransform.rotation);

            // With worldPositionStays false, each mark keeps its prefab-local offset and follows
            // its client.
            Instantiate(mapMarkPassenger).transform.SetParent(client1.transform, false);
            Instantiate(mapMarkDestination).transform.SetParent(client2.transform, false);

            client1.GetComponentInChildren<Animator>().SetBool("Male", male);
            client2.GetComponentInChildren<Animator>().SetBool("Male", !male);
        }

        pickPointTransform.gameObject.SetActive(true);
        // The effect is named and looked up as "Effect", so a point gets at most one even when it
        // is used in several trips.
        if (pickPointTransform.Find("Effect")==null)
        {
            GameObject effect = Instantiate(targetEffect, pickPointTransform);
            effect.name = "Effect";
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localRotation = Quaternion.identity;
        }

        AudioManager.PlaySound("Confirm");

        //Стрелка к координатам клиента
        orderArrow.SetActive(false);

        //Убираем индикатор наличия заказа
        orderInfoPanel.GetComponent<BlinkUI>().IsBlinking = false;

        //Стрелка на точку
        arrow.gameObject.SetActive(true);
        arrow.target = pickPointTransform;
    }
#endregion

    #region MoveToDestState
    private void OnMoveToDestStart()
    {
        Debug.Log("Направляемся к месту назначения.");
        pickPointTransform.gameObject.SetActive(false);
        dropPointTransform.gameObject.SetActive(true);
        if (dropPointTransform.Find("Effect") == null)
        {
            GameObject effect = Instantiate(targetEffect, dropPointTransform);
            effect.name = "Effect";
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localRotation = Quaternion.identity;
        }

        // Chooses "Trip" with probability 1/2, and otherwise "Game" or "Menu" at 1/4 each.
        currentTripMusic = UnityEngine.Random.Range(0, 2) == 0 ? "Trip" : UnityEngine.Random.Range(0, 2) == 0 ? "Game" : "Menu";
        AudioManager.PlayMusic(currentTripMusic);
        AudioManager.PlaySound("Checkpoint");
        // With the default effect time of 2, the picked-up client is hidden after 1 second. It is
        // only deactivated, not destroyed, because the drop scene shows it again.
        StartCoroutine(HideClientCouroutine(client1));

        //Стрелка на точку
        arrow.gameObject.SetActive(true);
        arrow.target = dropPointTransform;
    }

    /// <summary>
    /// Waits for delay, spawns the magic effect, which is removed after effectTime, and then hides
    /// or destroys the client halfway through that effect. For example, OnDropStart's arguments
    /// (10, 2, true) destroy the client 7 seconds after the call.
    /// </summary>
    IEnumerator HideClientCouroutine(GameObject client, float effectTime = 2, float delay = 0, bool destroy = false)
    {
        yield return new WaitForSeconds(delay);
        Destroy(Instantiate(magicEffect, client.transform.position, Quaternion.identity), effectTime);
        yield return new WaitForSeconds(effectTime/2);
        if (destroy)
        {
            Destroy(client);
        }
        else
        {
            client.SetActive(false);
        }
    }

    /// <summary>
    /// Shows client1 again halfway through the effect, then puts 8-second hearts above both clients
    /// and fires their Joy trigger.
    /// </summary>
    IEnumerator ShowClientCouroutine(float effectTime = 2)
    {
        Destroy(Instantiate(magicEffect, client1.transform.position, Quaternion.identity), effectTime);
        yield return new WaitForSeconds(effectTime/2);
        client1.SetActive(true);
        Destroy(Instantiate(heartsEffect, client1.transform.position+Vector3.up*2, Quaternion.identity), 8);
        Destroy(Instantiate(heartsEffect, client2.transform.position+Vector3.up*2, Quaternion.identity), 8);
        client1.GetComponentInChildren<Animator>().SetTrigger("Joy");
        client2.GetComponentInChildren<Animator>().SetTrigger("Joy");
    }
    #endregion

    #region DropState
    private void OnDropStart()
    {
        // Back from the shop, the drop point is already off and the drop under way.
        if (!dropPointTransform.gameObject.activeSelf)
        {
            return;
        }
        // Places client1 one unit to client2's right and turns each client to face the other.
        client1.transform.position = client2.transform.position + client2.transform.right;
        client1.transform.LookAt(client2.transform);
        client2.transform.LookAt(client1.transform);
        // Timeline from this point: client1 reappears at 1 s, new effects start at 2 s, both
        // clients are destroyed at 7 s, and Win pays out at 8 s.
        StartCoroutine(ShowClientCouroutine());
        StartCoroutine(HideClientCouroutine(client1, 10, 2, true));
        StartCoroutine(HideClientCouroutine(client2, 10, 2, true));
        // Deactivating the drop point stops its trigger from firing and marks the drop as under
        // way for the early return above.
        dropPointTransform.gameObject.SetActive(false);

        AudioManager.PlaySound("Checkpoint");
        StartCoroutine(Win());

        //Стрелка на точку
        arrow.gameObject.SetActive(false);
    }

    private IEnumerator Win()
    {
        yield return new WaitForSeconds(8);
        //просто показываем панельку
        state.CurrentState = State.Patrol;
        SetPause(true);
        winPanel.SetActive(true);
        //Начисляем деньги
        int reward = ((int)(Vector3.Distance(pickPointTransform.position, dropPointTransform.position) * 50 / tripRangeMin)) + 50 * PlayerPrefs.GetInt("Upgrade " + PlayerPrefs.GetInt("TaxiIndex", 0) + " 3", 0);
        winText.text = "Your reward: " + reward;
        Money += reward;
        AudioManager.PlayMusic("Menu", 0.5f);
        GBNHZshow.Instance.Show("win");
        
    }

    /// <summary>
    /// Pauses and shows the lose panel without changing the current state.
    /// </summary>
    public void Lose()
    {
        SetPause(true);
        losePanel.SetActive(true);

        AudioManager.PlayMusic("Menu", 0.5f);
    }

    /// <summary>
    /// Goes through the Money setter, so the new balance is both saved and displayed.
    /// </summary>
    public void AddScore(int amount)
    {
        Money += amount;
    }
    #endregion

    #region Utilities
    private void UpdateTaxi()
    {
        //Запоминаем позицию
        Transform root = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)];
        // A replaced taxi hands its pose to the new one. The transform can still be read after
        // Destroy because Unity destroys objects at the end of the frame.
        if (currentTaxiGo != null)
        {
            root = currentTaxiGo.transform;
            Destroy(currentTaxiGo);
        }

        // Clones the selected preview instance, which relies on Storage's Start having built its
        // taxis. The clone also inherits the preview's disabled control and kinematic body until
        // EnableTaxiModel runs.
        currentTaxiGo = Instantiate(Storage.Instance.GetCurrentTaxi());
        currentTaxiGo.name = Storage.Instance.GetCurrentTaxi().name;
        // PickDrop recognises the car by this tag on its attached rigidbody.
        currentTaxiGo.tag = "Player";
        currentTaxiGo.SetActive(true);
        currentTaxiGo.transform.position = root.position;
        currentTaxiGo.transform.rotation = root.rotation;

        //Сообщаем камере новый таксомоторс
        rccCarCamera.playerCar = currentTaxiGo.transform;

        //Прокачка
        RCCCarControllerV2 rcc = currentTaxiGo.GetComponent<RCCCarControllerV2>();
        // Upgrade keys use the format "Upgrade <taxi> <slot>", seeded by Storage. Slot 0 sets
        // speed and torque, slot 1 braking and slot 2 steering. At slot-0 level 2, for example,
        // maxspeed is 60 and engineTorque is 900.
        rcc.maxspeed = 30 + 15 * PlayerPrefs.GetInt("Upgrade " + PlayerPrefs.GetInt("TaxiIndex") + " 0");
        rcc.engineTorque = 500 + 200 * PlayerPrefs.GetInt("Upgrade " + PlayerPrefs.GetInt("TaxiIndex") + " 0");
        rcc.brake = 500 + 300 * PlayerPrefs.GetInt("Upgrade " + PlayerPrefs.GetInt("TaxiIndex") + " 1");
        rcc.steerAngle = 20 + PlayerPrefs.GetInt("Upgrade " + PlayerPrefs.GetInt("TaxiIndex") + " 2");
        rcc.highspeedsteerAngle = 4f + 0.2f * PlayerPrefs.GetInt("Upgrade " + PlayerPrefs.GetInt("TaxiIndex") + " 2");
    }

    /// <summary>
    /// Disabling makes the body kinematic so the car stays still in the shop. The engine is toggled
    /// only when its running state differs, so repeated calls do not flip it back.
    /// </summary>
    private void EnableTaxiModel(bool enable = true)
    {
        if (currentTaxiGo != null)
        {
            RCCCarControllerV2 rcc = currentTaxiGo.GetComponent<RCCCarControllerV2>();
            rcc.canControl = enable;
            currentTaxiGo.GetComponent<Rigidbody>().isKinematic = !enable;
            if (enable != rcc.engineRunning)
            {
                rcc.KillOrStartEngine();
            }
        }
    }

    public void SetPause(bool pause)
    {
        // The pause is global: a time scale of 0 stops physics and every scaled coroutine wait.
        Time.timeScale = pause ? 0 : 1;
    }

    public void ButtonShopOpen()
    {
        // Entering Shop runs OnShopStart, which stops the order timers; closing the shop reruns
        // the recorded state's start.
        prevState = state.CurrentState;
        state.CurrentState = State.Shop;
    }

    public void ButtonShopReturn()
    {
        // None means the shop was opened at game start, so there is no game to return to and the
        // Menu scene loads. Other states resume without respawning the taxi.
        if (prevState == State.None)
        {
            LoadingManager.Instance.LoadSceneAsync("Menu");
        }
        else
        {
            state.CurrentState = prevState;
        }

    }
    public void ButtonShopPlay()
    {
        // Rebuilds the taxi at the old car's pose, so a car chosen or upgraded in the shop takes
        // effect before play resumes.
        UpdateTaxi();
        state.CurrentState = prevState != State.None ? prevState : State.Patrol;
    }

    public void ButtonRestart()
    {
        // Both timers are stopped first; otherwise the old MakeOrder would keep running next to
        // the one started by Patrol and could trigger a second order.
        if (waitingOrderCoroutine!=null)
        {
            StopCoroutine(waitingOrderCoroutine);
        }
        if (waitingConfirmationCoroutine != null)
        {
            StopCoroutine(waitingConfirmationCoroutine);
        }
        Transform root = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)];
        currentTaxiGo.transform.position = root.position;
        currentTaxiGo.transform.rotation = root.rotation;
        currentTaxiGo.GetComponent<Rigidbody>().velocity = Vector3.zero;
        state.CurrentState = State.Patrol;
        if (client1 != null)
        {
            Destroy(client1);
        }
        if (client2 != null)
        {
            Destroy(client2);
        }
    }

    public void ButtonConfirmOrder()
    {
        // Ignored outside GotOrder, so a tap after the order has expired does nothing.
        if (state.CurrentState == State.GotOrder)
        {
            state.CurrentState = State.MoveToClient;
        }
    }

    private void OnPickDropClient()
    {
        // Each stage hides the point that raised the event, so a taxi resting inside a point
        // advances only one stage; in every other state the event is ignored.
        if (state.CurrentState == State.MoveToClient)
        {
            state.CurrentState = State.MoveToDest;
        }
        else if (state.CurrentState == State.MoveToDest)
        {
            state.CurrentState = State.Drop;
        }
    }

    public void PlayMusic(bool pause)
    {
        // Paused play and the shop get the Menu track; during a trip the remembered trip track
        // resumes; otherwise the Game track plays.
        if (pause)
        {
            AudioManager.PlayMusic("Menu", 0.5f);
        }
        else if (state.CurrentState == State.MoveToDest)
        {
            AudioManager.PlayMusic(currentTripMusic, 0.5f);
        }
        else if (state.CurrentState == State.Shop)
        {
            AudioManager.PlayMusic("Menu", 0.5f);
        }
        else
        {
            AudioManager.PlayMusic("Game", 0.5f);
        }
    }
    #endregion
}
