using UnityEngine;

namespace TS.InAppPurchase {
    /// <summary>
    /// Sells the coin packs "001" to "004" through the store. Kept across levels. CURRENCY stays
    /// empty until the store answers the prices, which TSHangar takes as prices not loaded.
    /// </summary>
    public class PurchaseManager : MonoBehaviour {
        public static PurchaseManager Instance;

        public string COINS_PACK_01_PRICE = string.Empty;
        public string COINS_PACK_02_PRICE = string.Empty;
        public string COINS_PACK_03_PRICE = string.Empty;
        public string COINS_PACK_04_PRICE = string.Empty;
        public string CURRENCY = string.Empty;

        static readonly string[] PACK_IDS = { "001", "002", "003", "004" };

        // Coins of each pack, in the order of PACK_IDS.
        [SerializeField]
        int[] packCoins = { 1000, 2500, 6000, 15000 };

        void Awake() {
            if (Instance == null) {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (Instance != this) {
                Destroy(gameObject);
            }
        }

        void Start() {
            BillingStore.RequestPrices(PACK_IDS, OnPricesReceived);
        }

        void OnPricesReceived(string[] prices, string currency) {
            COINS_PACK_01_PRICE = prices[0];
            COINS_PACK_02_PRICE = prices[1];
            COINS_PACK_03_PRICE = prices[2];
            COINS_PACK_04_PRICE = prices[3];
            CURRENCY = currency;
        }

        public void BuyItem(string id) {
            BillingStore.Purchase(id, OnPurchaseAnswered);
        }

        /// <summary>
        /// A paid pack adds its coins. Every answer, paid or not, ends the transaction screen.
        /// </summary>
        void OnPurchaseAnswered(string id, bool paid) {
            if (paid) {
                TSCommons.instance.UpdateTotalCoins(packCoins[System.Array.IndexOf(PACK_IDS, id)]);
                TSHangar.s_Instance.RefreshInterface();
            }
            TSHangar.s_Instance.RemoveDisableScreen();
        }
    }
}
