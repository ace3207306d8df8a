using System;
using System.Reflection;
using OnePF;
using TellaVio;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace PaymentsTests
{
    /// <summary>
    /// Payment tests start as the map tests do and reach the bank, the booster shop, the chest and the
    /// offers through the map. The billing stand-in is unpaid unless a test sets OpenIAB.StandInPays, and
    /// knows no price unless a test gives it some.
    /// </summary>
    public abstract class PaymentsTest : MapTests.MapTest
    {
        /// <summary>Gives the store its own price for each SKU the game sells.</summary>
        protected static void PriceTheStore()
        {
            string[] skus = { "coins1", "coins2", "coins3", "coins4", "action1", "action2", "action3" };
            decimal[] prices = { 1.49m, 4.49m, 8.49m, 12.49m, 0.79m, 5.49m, 11.99m };
            for (int i = 0; i < skus.Length; i++)
            {
                OpenIAB.StandInPrices[skus[i]] = prices[i];
            }
        }

        /// <summary>A part the editor wired into a private field, found under its owner by the field's name.</summary>
        protected static T Wired<T>(Component owner, string field) where T : Component
        {
            return owner.transform.Find(field).GetComponent<T>();
        }

        protected BankWindow OpenBank()
        {
            Part<CoinsPanelController>().CoinsButton.Click();
            StandIn.Step();
            return Window<BankWindow>(WindowType.Bank);
        }

        protected static void Buy(BankWindow bank, PurchaseType type)
        {
            Wired<tk2dUIItem>(Array.Find(bank._buttons, b => b.Type == type), "buttonPurchase").Click();
            StandIn.Step();
        }

        protected static void ShowsCoins(int coins)
        {
            Assert.Equal(coins, UserDataHolder.GetCoins());
            Assert.Equal(coins, PlayerPrefsSaver.ReadUserData().Coins);
            Assert.Equal(coins.ToString(), Part<CoinsPanelController>().CoinsText.Text);
        }
    }

    /// <summary>The bank: store prices, coin packages bought unpaid and paid.</summary>
    public class Bank : PaymentsTest
    {
        [Fact]
        public void BankListsItsPackagesWithTheStorePrices()
        {
            PriceTheStore();
            Start(Progress(0, 3, 1));
            string[] real = { "1.49 USD", "4.49 USD", "8.49 USD", "12.49 USD" };
            // The crossed-out price is the first package's price times the pack size.
            string[] crossed = { "1.49", "7.45", "14.90", "22.35" };
            BankWindow bank = OpenBank();
            Assert.Equal(4, bank._buttons.Length);
            for (int i = 0; i < bank._buttons.Length; i++)
            {
                Assert.Equal((PurchaseType)i, bank._buttons[i].Type);
                Assert.Equal(real[i], Wired<TextMeshController>(bank._buttons[i], "realPrice").Text);
                Assert.Equal(crossed[i], Wired<TextMeshController>(bank._buttons[i], "crossedPrice").Text);
            }
            NoExceptions();
        }

        [Fact]
        public void UnpaidPackageShowsPaymentFailedAndAddsNothingAndTheNextTryGoesThrough()
        {
            Start(Progress(0, 3, 1));
            BankWindow bank = OpenBank();
            // A store that knows no price: the game's own.
            Assert.Equal("8.99 $", Wired<TextMeshController>(bank._buttons[1], "realPrice").Text);
            Buy(bank, PurchaseType.CoinsPackage2);

            Assert.False(App.WindowsController.HasActiveWindow(WindowType.Bank));
            ErrorWindow error = Window<ErrorWindow>(WindowType.Error);
            Assert.Equal(LangManager.GetText(LangElement.PurchaseFailedMessage), error.MessageTextMesh.Text);
            ShowsCoins(250);
            Assert.Equal(0f, PlayerPrefsSaver.ReadActionsData().TotalPurchased);

            // A failure ends the payment in progress, so the next request reaches the store.
            error.OkButton.Click();
            StandIn.Step();
            Buy(OpenBank(), PurchaseType.CoinsPackage1);
            Window<ErrorWindow>(WindowType.Error);
            ShowsCoins(250);
            NoExceptions();
        }

        [Fact]
        public void PaidPackageAddsSavesAndShowsTheCoinsAndRecordsThePurchase()
        {
            PriceTheStore();
            Start(Progress(0, 3, 1));
            PurchaseData paid = null;
            Action<PurchaseData> onPaid = delegate(PurchaseData data) { paid = data; };
            BankWindow bank = OpenBank();

            OpenIAB.StandInPays = true;
            ShopController.OnItemPurchaseSucceded += onPaid;
            Buy(bank, PurchaseType.CoinsPackage3);
            ShopController.OnItemPurchaseSucceded -= onPaid;

            ShowsCoins(1250);
            Assert.False(App.WindowsController.HasActiveWindow(WindowType.Bank));
            RewardWindow reward = Window<RewardWindow>(WindowType.Reward);
            Assert.Equal("item_coins", reward.RewardIcon.SpriteName);
            Assert.Equal("1000", reward.RewardText.Text);
            // The store's details of the paid SKU are passed on.
            Assert.Equal(ShopTypes.Coins3, paid.Type);
            Assert.Equal("USD", paid.CurrencyCode);
            Assert.Equal(8490000, paid.PriceInMicros);
            Assert.False(string.IsNullOrEmpty(paid.TransactionID));

            OffersdataModel offers = PlayerPrefsSaver.ReadActionsData();
            Assert.Equal(8.49f, offers.TotalPurchased);
            Assert.False(string.IsNullOrEmpty(offers.PrevTransactionTime));
            Assert.False(offers.IsFirstActionPurchased || offers.IsSecondActionPurchased);
            NoExceptions();
        }
    }

    /// <summary>The store's inventory reaches the payment controller's listeners at start-up.</summary>
    public class StoreInventory : GameTest
    {
        [Fact]
        public void PaymentControllerTellsWhenTheStorePricesHaveArrived()
        {
            OpenIAB.StandInPrices["coins4"] = 12.49m;
            PaymentController payments = Preloader.Build().GetComponent<AppController>().PaymentController;
            string price = null;
            payments.OnQueryInventorySucceded += delegate { price = payments.GetPriceForPackage(PurchaseType.CoinsPackage4); };
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 20f));
            Assert.Equal("12.49 USD", price);
        }
    }

    /// <summary>The offers: when each appears, and the offer packages bought through the payment controller.</summary>
    public class Offers : PaymentsTest
    {
        [Fact]
        public void LaunchOfferOnTheMapSellsCoinsAndBoostersAndRecordsTheFirstOffer()
        {
            // The first map opening of a new process, with level 8 passed.
            typeof(MapGUIController).GetField("firstLaunch", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            PriceTheStore();
            PlayerPrefsSaver.WriteUserData(Progress(0, 8, 1));
            Preloader.Build();
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 20f));
            App = AppController.GetInstance();
            ToMap();

            OfferWindow offer = Window<OfferWindow>(WindowType.Offers);
            StandIn.Step();
            Assert.Equal(LangManager.GetText(LangElement.OfferWindowHeader1), Wired<TextMeshController>(offer, "_headerTextMesh").Text);
            Assert.Equal("0.79 USD", Wired<TextMeshController>(offer, "_priceTextMesh").Text);
            OpenIAB.StandInPays = true;
            Wired<tk2dUIItem>(offer, "_buyButton").Click();
            StandIn.Step();

            ShowsCoins(300);
            UserData saved = PlayerPrefsSaver.ReadUserData();
            Assert.Equal(new[] { 2, 2, 2 }, new[] { saved.SingeBonus, saved.LineBonus, saved.Tornados });
            Assert.True(PlayerPrefsSaver.ReadActionsData().IsFirstActionPurchased);
            // Two rewards, the boosters' on top of the coins'.
            Assert.Equal(2, App.WindowsController.WindowsCount());
            RewardWindow reward = Window<RewardWindow>(WindowType.Reward);
            Assert.Equal("item_boosters", reward.RewardIcon.SpriteName);
            reward.OkButton.Click();
            StandIn.Step();
            Assert.Equal("50", Window<RewardWindow>(WindowType.Reward).RewardText.Text);
            NoExceptions();
        }

        [Fact]
        public void EachOfferAppearsUnderItsConditions()
        {
            Start(Progress(0, 7, 1));
            OffersController offers = App.ActionsController;
            Func<OfferType> release = delegate
            {
                offers.Init();
                offers.PrepareAction(OfferType.Novice);
                offers.PrepareAction(OfferType.HalfPrice);
                offers.PrepareAction(OfferType.Double);
                return offers.ReleaseAction();
            };
            Assert.Equal(OfferType.None, release());

            // Level 8 of the first season passed: the novice offer.
            LevelEndData win = new LevelEndData();
            win.IsWin = true;
            win.Type = LevelType.Normal;
            win.LevelNumber = 7;
            win.Points = 1000;
            win.Stars = 1;
            UserDataHolder.EndBattle(win);
            Assert.Equal(OfferType.Novice, release());

            // The novice offer bought: half price, but only 120 hours after the last purchase.
            OpenIAB.StandInPays = true;
            App.PaymentController.PurchaseItem(PurchaseType.Action1);
            Assert.Equal(OfferType.None, release());
            OffersdataModel data = PlayerPrefsSaver.ReadActionsData();
            data.PrevTransactionTime = DateTime.Now.AddHours(-121).ToString("yyyy.MM.dd HH:mm:ss");
            PlayerPrefsSaver.WriteActionsData(data);
            Assert.Equal(OfferType.HalfPrice, release());

            // The half-price offer bought: the double offer, 120 hours later.
            App.PaymentController.PurchaseItem(PurchaseType.Action2);
            data = PlayerPrefsSaver.ReadActionsData();
            Assert.True(data.IsSecondActionPurchased);
            data.PrevTransactionTime = DateTime.Now.AddHours(-121).ToString("yyyy.MM.dd HH:mm:ss");
            PlayerPrefsSaver.WriteActionsData(data);
            Assert.Equal(OfferType.Double, release());
            NoExceptions();
        }

        [Fact]
        public void ChestButtonSellsTheBiggestOfferPackage()
        {
            PriceTheStore();
            Start(Progress(0, 3, 1));
            OpenIAB.StandInPays = true;
            Map.ChestButton.Click();
            StandIn.Step();

            ShowsCoins(2250);
            Assert.Equal("2000", Window<RewardWindow>(WindowType.Reward).RewardText.Text);
            Assert.Equal(11.99f, PlayerPrefsSaver.ReadActionsData().TotalPurchased);
            NoExceptions();
        }
    }

    /// <summary>The booster shop sells packages for coins.</summary>
    public class BoosterShop : PaymentsTest
    {
        [Fact]
        public void BoosterShopPagesAndSellsThePackageShownForCoins()
        {
            Start(Progress(0, 3, 1));
            Map.ShopButton.Click();
            BuyBonusWindow shop = Window<BuyBonusWindow>(WindowType.BuyBonus);
            StandIn.Step();

            // Paging wraps: before the first offer comes the last, after the last the first.
            shop.PrevButton.Click();
            Assert.Equal("400", shop.TextOffer1.Text);
            shop.NextButton.Click();
            Assert.Equal("190", shop.TextOffer1.Text);

            shop.BuyButton1.Click();
            StandIn.Step();
            ShowsCoins(60);
            Assert.Equal(4, PlayerPrefsSaver.ReadUserData().SingeBonus);
            Assert.False(App.WindowsController.HasActiveWindow(WindowType.BuyBonus));
            RewardWindow reward = Window<RewardWindow>(WindowType.Reward);
            Assert.Equal("Snow_ball", reward.RewardIcon.SpriteName);
            Assert.Equal("3", reward.RewardText.Text);
            NoExceptions();
        }
    }
}
