/*
 * Keeps the taxi list, ownership and upgrade levels in PlayerPrefs and drives the shop preview.
 * Start creates one hidden, frozen preview per prefab and seeds missing upgrade keys with each
 * car's minimum. The selected car index is stored under "TaxiIndex"; browsing wraps around the
 * list, and every change refreshes bars, buttons and prices through UpdateShop. Purchases and
 * upgrades spend GameManager.Money, which saves and displays the new balance.
 */
using UnityEngine;
using UnityEngine.UI;

public class Storage : MonoBehaviour {
    #region Types
    /// <summary>
    /// prices[level] is the cost of going from that level to the next, so each slot's list needs an
    /// entry for every level below the car's maximum.
    /// </summary>
    [System.Serializable]
    public class UpgradePrices
    {
        public string name;
        public int[] prices;
    }
    #endregion

    [SerializeField]
    private GameObject[] taxiPrefabs;
    [SerializeField]
    private Transform previewSpawnpoint;

    [Header("Shop UI")]
    [SerializeField]
    private GameObject buyButton;
    [SerializeField]
    private GameObject playButton;
    [SerializeField]
    private GameObject carPrice;
    [SerializeField]
    private Text taxiName;
    [SerializeField]
    private Bar[] bars;
    [SerializeField]
    private UpgradePrices[] upgradePrices;

    /// <summary>
    /// Passed to each bar along with the car's own minimum and maximum; buy buttons disappear at
    /// the car's maximum, not at this value.
    /// </summary>
    [SerializeField]
    private int maxUpgradeLevel = 10;
    private GameObject[] taxis;

    private static Storage instance;

    public static Storage Instance
    {
        // инициализация свойства
        get
        {
            // если экземпляр не существует
            // находим его
            if (instance == null)
            {
                instance = FindObjectOfType<Storage>();
            }
            return instance;
        }
    }

    // Use this for initialization
    void Start ()
    {
        //Доступно!
        PlayerPrefs.SetInt("Owned 0", 1);


        //создаём экземпляры для превью
        taxis = new GameObject[taxiPrefabs.Length];
        // Taxi 0 has just been marked as owned, so a new player always has a car. Each preview is
        // parented to the spawnpoint with its prefab-local pose.
        for (int i = 0; i < taxiPrefabs.Length; i++)
        {
            taxis[i] = Instantiate(taxiPrefabs[i], Vector3.zero, Quaternion.identity);
            taxis[i].transform.SetParent(previewSpawnpoint, false);
            taxis[i].SetActive(false);
            // The driving clone copies this name, so the prefab name carries through to the
            // driving taxi.
            taxis[i].name = taxiPrefabs[i].name;

            Car car = taxis[i].GetComponent<Car>();
            //Выставляем значения апгрейдов начальные
            for (int j = 0; j < bars.Length; j++)
            {
                // Only missing keys are seeded, so saved levels survive restarts. Each car's
                // upgrades array needs at least as many entries as there are bars.
                if (!PlayerPrefs.HasKey("Upgrade " + i + " " + j))
                {
                    PlayerPrefs.SetInt("Upgrade " + i + " " + j, car.upgrades[j].min);
                }
            }
            // Previews can neither be driven nor moved by physics; GameManager's clones keep these
            // settings until EnableTaxiModel enables them.
            taxis[i].GetComponent<RCCCarControllerV2>().canControl = false;
            taxis[i].GetComponent<Rigidbody>().isKinematic = true;
        }
    }

    public GameObject GetCurrentTaxi()
    {
        // Returns the preview instance itself; GameManager clones it rather than driving it.
        return taxis[PlayerPrefs.GetInt("TaxiIndex", 0)];
    }

    public void UpdateShop()
    {
        int index = PlayerPrefs.GetInt("TaxiIndex", 0);
        for (int i = 0; i < taxis.Length; i++)
        {
            taxis[i].SetActive(i == index);
        }
        //Обновляем установки перемычек и показываем/скрываем кнопки покупки таксомоторсов, обновляем их цены
        GameObject taxi = taxis[index];
        Car car = taxi.GetComponent<Car>();
        bool owned = PlayerPrefs.GetInt("Owned " + index, 0) != 0;

        for (int i = 0; i < bars.Length; i++)
        {
            // A missing key reads as the car's minimum.
            int value = PlayerPrefs.GetInt("Upgrade " + index + " " + i, car.upgrades[i].min);
            bars[i].SetBarRange(maxUpgradeLevel, car.upgrades[i].min, car.upgrades[i].max);
            bars[i].Value = value;
            // Upgrades are offered only for owned cars and below the car's maximum. For example,
            // level 3 with a maximum of 5 shows prices[3].
            if (owned && value < car.upgrades[i].max)
            {
                bars[i].ShowBuyButton(true);
                bars[i].Price = upgradePrices[i].prices[value];
            }
            else
            {
                bars[i].ShowBuyButton(false);
            }
        }

        playButton.SetActive(owned);
        buyButton.SetActive(!owned);
        taxiName.text = car.nameInShop;
        if (!owned)
        {
            //blocked
            carPrice.transform.Find("Text").GetComponent<Text>().text = car.price.ToString();
        }
        carPrice.SetActive(!owned);

    }

    public void HideCars()
    {
        foreach (var taxi in taxis)
        {
            taxi.SetActive(false);
        }
    }

    public void ShowNext()
    {
        // Wraps forward: with 3 taxis, index 2 goes to 0.
        PlayerPrefs.SetInt("TaxiIndex", (PlayerPrefs.GetInt("TaxiIndex", 0) + 1) % taxis.Length);

        UpdateShop();
    }

    public void ShowPrevious()
    {
        int index = PlayerPrefs.GetInt("TaxiIndex", 0);
        // Wraps backward: index 0 goes to the last taxi.
        if (index - 1 < 0)
        {
            PlayerPrefs.SetInt("TaxiIndex", taxis.Length - 1);
        }
        else
        {
            PlayerPrefs.SetInt("TaxiIndex", index - 1);
        }

        UpdateShop();
    }

    public void BuyTaxi()
    {
        int index = PlayerPrefs.GetInt("TaxiIndex", 0);
        // Exactly enough money is sufficient; the setter saves the reduced balance.
        if (taxis[index].GetComponent<Car>().price <= GameManager.Money)
        {
            GameManager.Money -= taxis[index].GetComponent<Car>().price;
            PlayerPrefs.SetInt("Owned " + index, 1);

            UpdateShop();
            AudioManager.PlaySound("Buy");
            GBNHZshow.Instance.Show("buyitem");
        }
        else
        {
            AudioManager.PlaySound("NoMoney");
        }
    }

    public void Upgrade(int slot)
    {
        int index = PlayerPrefs.GetInt("TaxiIndex", 0);
        int value = PlayerPrefs.GetInt("Upgrade " + index + " " + slot, 0);
        int price = upgradePrices[slot].prices[value];
        //Денег хватает?
        if (GameManager.Money >= price)
        {
            GameManager.Money -= price;
            // The new level reaches the driving taxi only when UpdateTaxi rebuilds it, as
            // ButtonShopPlay does.
            PlayerPrefs.SetInt("Upgrade " + index + " " + slot, value + 1);
            AudioManager.PlaySound("Buy");
            UpdateShop();
            GBNHZshow.Instance.Show("upgrade");
        }
        else
        {
            AudioManager.PlaySound("NoMoney");
        }
    }
}
