/*
 * Runs a coin store. When the manager initialises, the Products asset in Resources supplies the
 * class settings and products. Coins, purchases and selections are kept in PlayerPrefs under the
 * key prefixes below. OnInitialise builds two maps: classMap holds only classes that have
 * products, and ProductMap holds a list for every ProductClass. It also gives each product its
 * owner and class, and products read their cost and the coin total back through the manager.
 * Purchase, selection and AwardCurrency each save PlayerPrefs and raise store notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DallaVo;
using DallaVo.NotificationManagement;
using UnityEngine;

namespace Template
{
    /// <summary>
    /// Coin store: products by class from Resources/Products, bought with the coins kept in
    /// PlayerPrefs. Purchases and selections are saved per product id.
    /// </summary>
    public class TemplateStoreManager : Manager
    {
        private const string CurrencyKey = "TemplateStoreManager_Currency";
        /// <summary>
        /// Prefixes joined to a product id, so id "hat" is saved under
        /// TemplateStoreManager_Purchased_hat as 1 when set and as 0 or absent otherwise.
        /// </summary>
        private const string PurchasedKey = "TemplateStoreManager_Purchased_";
        private const string SelectedKey = "TemplateStoreManager_Selected_";

        public enum ProductClass
        {
            Basic,
            Premium,
            Special,
            Environment,
        }

        public enum SelectMode
        {
            Single,
        }

        public enum PageMode
        {
            Four,
            Nine,
        }

        [Serializable]
        public class Product
        {
            [SerializeField] private string id;
            [SerializeField] private string name;
            [SerializeField] private Sprite icon;
            [SerializeField] private Sprite previewIcon;
            [SerializeField] private int cost;

            /// <summary>
            /// Not serialised, so it stays null until Initialise runs; Cost, Affordable, the
            /// Selected setter and Purchase all read it.
            /// </summary>
            [NonSerialized] private TemplateStoreManager manager;

            public string Id => id;
            public string Name => name;
            public ProductClass Class { get; private set; }
            public Sprite Icon => icon;
            public Sprite PreviewIcon => previewIcon;
            public int IndividualCost => cost;

            /// <summary>
            /// The individual cost when the class has one, otherwise the class cost.
            /// </summary>
            private int Cost => manager.ProductClassHasIndividualCost(Class) ? cost : manager.GetProductClassCost(Class);

            public bool Purchased => PlayerPrefs.GetInt(PurchasedKey + id, 0) != 0;
            /// <summary>
            /// A product already bought is never affordable; otherwise 120 coins against a cost of
            /// 100 gives true and against 150 gives false.
            /// </summary>
            public bool Affordable => !Purchased && manager.Currency >= Cost;

            /// <summary>
            /// Selecting a product deselects the others of its class.
            /// </summary>
            public bool Selected
            {
                get { return PlayerPrefs.GetInt(SelectedKey + id, 0) != 0; }
                set
                {
                    // Turning selection on first clears the flag of every product in the class,
                    // this one included, and then sets this one, so at most one product of the
                    // class stays selected; turning it off touches only this product.
                    if (value)
                    {
                        foreach (var other in manager.ProductMap[Class])
                        {
                            PlayerPrefs.SetInt(SelectedKey + other.id, 0);
                        }
                    }

                    PlayerPrefs.SetInt(SelectedKey + id, value ? 1 : 0);
                    PlayerPrefs.Save();
                    manager.Trigger(new NotificationStoreChange());
                }
            }

            internal void Initialise(TemplateStoreManager owner, ProductClass productClass)
            {
                manager = owner;
                Class = productClass;
            }

            /// <summary>
            /// Takes the cost from the coins and marks the product purchased.
            /// </summary>
            public void Purchase()
            {
                // Throws for a product already bought or costing more than the coin total.
                if (!Affordable)
                {
                    throw new InvalidOperationException("Product cannot be purchased: " + id);
                }

                // The purchased flag is written first, and the save inside AwardCurrency then
                // stores the flag and the new total together; with 250 coins and a cost of 100 the
                // total becomes 150.
                PlayerPrefs.SetInt(PurchasedKey + id, 1);
                manager.AwardCurrency(-Cost);
            }
        }

        public class CurrencyChangeNotification : INotification
        {
            public CurrencyChangeNotification(TemplateStoreManager manager)
            {
                Manager = manager;
            }

            public TemplateStoreManager Manager { get; }
        }

        [Serializable]
        private class ClassSettings
        {
            public ProductClass productClass;
            public string title;
            public string subtitle;
            public string menuSubtitle;
            public int cost;
            public bool individualCost;
            public PageMode pageMode;
            public SelectMode selectMode;
            public bool purchaseEffect;
            public GameObject purchaseEffectObject;
            public Product[] products;
        }

        private class StoreSettings : ScriptableObject
        {
            public int rewardCurrency;
            public bool showCombined;
            public string combinedMenuSubtitle;
            public ClassSettings[] classes;
        }

        private StoreSettings settings;
        private Dictionary<ProductClass, ClassSettings> classMap;

        public bool Available => settings != null;
        public int Currency => PlayerPrefs.GetInt(CurrencyKey, 0);
        public int RewardCurrency => settings.rewardCurrency;

        /// <summary>
        /// Holds a list for every class, empty when the class has no products.
        /// </summary>
        public Dictionary<ProductClass, List<Product>> ProductMap { get; private set; }

        /// <summary>
        /// One store button for all classes instead of one per class.
        /// </summary>
        public bool ShowCombined => settings.showCombined && classMap.Count > 0;
        /// <summary>
        /// The first key of classMap; throws InvalidOperationException when no class has products,
        /// and in that case ShowCombined is false.
        /// </summary>
        public ProductClass CombinedProductClass => classMap.Keys.First();
        public string CombinedMenuSubtitle => settings.combinedMenuSubtitle;

        protected override void OnInitialise()
        {
            base.OnInitialise();

            settings = Resources.Load<StoreSettings>("Products");
            // Classes with an empty product array are left out, so the classMap lookups below
            // throw KeyNotFoundException for them; two entries with products for the same class
            // make ToDictionary throw ArgumentException.
            classMap = settings.classes.Where(item => item.products.Length > 0).ToDictionary(item => item.productClass);
            ProductMap = new Dictionary<ProductClass, List<Product>>();

            // Walks every ProductClass value, so ProductMap always ends with four entries even
            // when the asset lists fewer classes.
            foreach (ProductClass productClass in Enum.GetValues(typeof(ProductClass)))
            {
                // ToList makes a new list holding the asset's own product objects, and Initialise
                // then ties each of them to this manager and class.
                var products = classMap.TryGetValue(productClass, out var classSettings) ? classSettings.products.ToList() : new List<Product>();
                products.ForEach(product => product.Initialise(this, productClass));
                ProductMap.Add(productClass, products);
            }
        }

        public bool HasProductsOfClass(ProductClass productClass) => classMap.ContainsKey(productClass);
        /// <summary>
        /// False for every class while the combined store button is shown.
        /// </summary>
        public bool ShowProductClass(ProductClass productClass) => !ShowCombined && HasProductsOfClass(productClass);
        public SelectMode GetProductClassSelectMode(ProductClass productClass) => classMap[productClass].selectMode;
        public PageMode GetProductClassPageMode(ProductClass productClass) => classMap[productClass].pageMode;
        /// <summary>
        /// The first selected product in list order, or null when none is selected.
        /// </summary>
        public Product GetSelectedProduct(ProductClass productClass) => ProductMap[productClass].FirstOrDefault(product => product.Selected);

        public void ForEachCombined(Action<ProductClass> action)
        {
            foreach (var productClass in classMap.Keys)
            {
                action(productClass);
            }
        }

        /// <summary>
        /// Counts products not yet bought whose cost fits the total; with 120 coins, costs of 50,
        /// 100 and 150, and the 50 already bought, the count is 1.
        /// </summary>
        public int GetAffordableProductCount(ProductClass productClass) => ProductMap[productClass].Count(product => product.Affordable);
        /// <summary>
        /// Compares against the class cost only, even for a class that uses individual costs.
        /// </summary>
        public bool IsProductClassAffordable(ProductClass productClass) => Currency >= GetProductClassCost(productClass);
        /// <summary>
        /// These lookups need a class that has products (see HasProductsOfClass); any other class
        /// throws KeyNotFoundException.
        /// </summary>
        public bool ProductClassHasIndividualCost(ProductClass productClass) => classMap[productClass].individualCost;
        public int GetProductClassCost(ProductClass productClass) => classMap[productClass].cost;
        public string GetProductClassTitle(ProductClass productClass) => classMap[productClass].title;
        public string GetProductClassSubtitle(ProductClass productClass) => classMap[productClass].subtitle;
        public string GetProductClassMenuSubtitle(ProductClass productClass) => classMap[productClass].menuSubtitle;
        public bool ShowPurchaseEffect(ProductClass productClass) => classMap[productClass].purchaseEffect;
        public GameObject GetPurchaseEffectObject(ProductClass productClass) => classMap[productClass].purchaseEffectObject;

        /// <summary>
        /// Adds coins (a negative amount spends them) and tells the listeners.
        /// </summary>
        public void AwardCurrency(int amount)
        {
            // No lower bound is applied, so awarding -30 with 20 coins stores -10; both
            // notifications follow the save, the currency change first.
            PlayerPrefs.SetInt(CurrencyKey, Currency + amount);
            PlayerPrefs.Save();

            Trigger(new CurrencyChangeNotification(this));
            Trigger(new NotificationStoreChange());
        }
    }
}
