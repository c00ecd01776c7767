using System;
using System.Linq;
using DallaVo.Ui;
using DallaVo.Utilities.Adverts;
using Template;
using Xunit;
using Class = Template.TemplateStoreManager.ProductClass;

namespace Game.Tests
{
    public class StoreTests
    {
        /// <summary>Consent given on the first launch, then a second launch (adverts are requested at launch) at the main menu.</summary>
        static TestGame Launch()
        {
            // The first launch gives consent. The restart and wait bring a second launch to the
            // menu with adverts requested.
            var game = new TestGame().ToTheMenu();
            game.Restart();
            game.Do("wait 1");
            return game;
        }

        [Fact]
        public void ClassPricedPurchaseTakesTheClassCostAndUnlocksOneRandomProduct()
        {
            var game = Launch();
            var store = game.Manager<TemplateStoreManager>();
            // Each pass through the store and press of the reward button adds RewardCurrency.
            // After two, the menu shows a badge of 4 and the first bounce animation.
            game.ThroughTheStore();
            game.Do("press rewardButton", "wait 1");
            game.ThroughTheStore();
            game.Do("press rewardButton", "wait 1");
            Assert.Equal(2 * store.RewardCurrency, store.Currency);
            Assert.Equal(4, game.Menu.storeBasicBadgeText.Number);
            Assert.Equal(UiDataStorageNodeBounce.Animation.Level1, game.Menu.storeBasicBounce.animation.Value);

            int logged = Firebase.Analytics.FirebaseAnalytics.Log.Count;
            game.Do("press storeBasicButton", "wait 1");
            var page = (UiDataPanelStore)game.Panel("uiscene_store").Data;
            Assert.Equal("SKINS", page.pageTitle.ToString());
            // The basic page costs 100. The currency falls from 2 * RewardCurrency to 0 after one
            // purchase, so here the two rewards exactly cover that cost.
            Assert.Equal(100, page.cost.Number);
            Assert.Contains(Firebase.Analytics.FirebaseAnalytics.Log.Skip(logged), line => line.StartsWith("LogEvent StoreOpened ProductClass=Basic"));

            // Six seconds let the purchase finish. Exactly one basic product ends up purchased,
            // and it is selected.
            Assert.True(game.Do("press purchaseButton", "wait 6"));
            Assert.Equal(0, store.Currency);
            var bought = Assert.Single(store.ProductMap[Class.Basic], product => product.Purchased);
            Assert.True(bought.Selected);

            game.Do("press backButton", "wait 1");
            Assert.Null(game.Panel("uiscene_store"));
            // Back at the menu, the coin count reads 0 and the badge is gone.
            Assert.Equal(0, game.Menu.currency.Number);
            Assert.False(game.Menu.storeBasicButtonBadgeSelector.CurrentBooleanState);
        }

        [Fact]
        public void IndividualPurchaseTakesTheChosenProductsPriceAndSelectionIsOnePerClass()
        {
            var game = Launch();
            var store = game.Manager<TemplateStoreManager>();
            store.AwardCurrency(400);
            var neon = store.ProductMap[Class.Premium][0];
            var chrome = store.ProductMap[Class.Premium][1];

            // Cells in printed order: the four Basic products, then Neon (4) and Chrome (5).
            game.Do("press storePremiumButton", "wait 1", "press productButton 4", "press purchaseButton");
            // Each purchase takes that product's own IndividualCost from the 400 coins.
            Assert.Equal(400 - neon.IndividualCost, store.Currency);
            Assert.True(neon.Purchased && neon.Selected);
            Assert.False(chrome.Purchased);

            game.Do("press productButton 5", "press purchaseButton");
            Assert.Equal(400 - neon.IndividualCost - chrome.IndividualCost, store.Currency);
            Assert.True(chrome.Selected);
            // Selection is one per class: buying Chrome deselects Neon.
            Assert.False(neon.Selected);

            // Pressing an owned product's cell selects it again, with no second purchase.
            game.Do("press productButton 4");
            Assert.True(neon.Selected);
            Assert.False(chrome.Selected);
        }

        [Fact]
        public void TooFewCoinsLeavesPurchaseUnavailable()
        {
            var game = Launch();
            var store = game.Manager<TemplateStoreManager>();
            store.AwardCurrency(50);
            Assert.False(game.Menu.storeBasicButtonBadgeSelector.CurrentBooleanState);

            game.Do("press storeBasicButton", "wait 1");
            // Fifty coins are below the basic class cost, so the purchase button refuses the
            // press.
            Assert.False(game.Do("press purchaseButton"));

            store.AwardCurrency(100);
            var chrome = store.ProductMap[Class.Premium][1];
            game.Do("press backButton", "wait 1", "press storePremiumButton", "wait 1", "press productButton 5");
            Assert.False(game.Do("press purchaseButton"));
            // With 150 coins Chrome still cannot be bought. Calling Purchase directly throws
            // instead of charging.
            Assert.Throws<InvalidOperationException>(() => chrome.Purchase());

            // The refused attempts took no coins and bought nothing.
            Assert.Equal(150, store.Currency);
            Assert.DoesNotContain(store.ProductMap.Values.SelectMany(products => products), product => product.Purchased);
        }

        [Fact]
        public void CoinsPurchasesAndSelectionSurviveARestart()
        {
            var game = Launch();
            var store = game.Manager<TemplateStoreManager>();
            store.AwardCurrency(200);
            store.ProductMap[Class.Premium][0].Purchase();
            store.ProductMap[Class.Premium][0].Selected = true;

            game.Restart();
            game.Do("wait 1");
            store = game.Manager<TemplateStoreManager>();
            // After the restart the 200 awarded coins stand at 50, so the Neon purchase cost 150.
            // The purchase and selection are both restored.
            Assert.Equal(50, store.Currency);
            Assert.Equal(50, game.Menu.currency.Number);
            Assert.True(store.ProductMap[Class.Premium][0].Purchased);
            Assert.Equal("premium_neon", store.GetSelectedProduct(Class.Premium).Id);
            Assert.False(store.ProductMap[Class.Premium][1].Purchased);
        }

        [Fact]
        public void BillingStandInLeavesNoAdsModeOffUnlessTheTestApproves()
        {
            var game = Launch();
            var gameManager = game.Find<GameManager>();
            var adverts = game.Manager<AdvertManager>();
            bool bannerHidden = adverts.BannerHidden;

            Assert.True(game.Manager<TemplateUiManager>().Press("noAdsButton"));
            Assert.True(gameManager.Busy);
            game.Do("wait 0.1");
            Assert.False(gameManager.Busy);
            Assert.False(game.GameManagerProperty<bool>("NoAdsMode"));
            Assert.Equal(bannerHidden, adverts.BannerHidden);

            // Once purchases are approved, the same press turns no-ads mode on and hides the
            // banner.
            game.Manager<TemplateIapManager>().ApprovePurchases = true;
            game.Do("press noAdsButton", "wait 0.1");
            Assert.False(gameManager.Busy);
            Assert.True(game.GameManagerProperty<bool>("NoAdsMode"));
            Assert.True(adverts.BannerHidden);

            game.Restart();
            game.Do("wait 1");
            // No-ads mode survives the restart, and the no-ads button is disabled.
            Assert.True(game.GameManagerProperty<bool>("NoAdsMode"));
            Assert.False(game.Menu.noAdsButton.Enabled);
        }
    }
}
