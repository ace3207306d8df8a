using System;
using OnePF;
using TellaVio;
using UnityEngine;
using Xunit;

namespace PaymentsTests
{
    /// <summary>
    /// Payment tests start the app as the first scene does and run frames until the menu scene is
    /// loaded. The billing stand-in is unpaid unless a test sets OpenIAB.StandInPays itself.
    /// </summary>
    public abstract class PaymentsTest : GameTest
    {
        protected AppController App;
        protected WindowsController Windows;

        protected PaymentsTest()
        {
            Preloader.Build();
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 20f), "start-up reaches the menu");
            StandIn.Step();
            App = AppController.GetInstance();
            Windows = App.WindowsController;
            StandIn.Exceptions.Clear();
        }

        /// <summary>A part the prefab's editor wiring holds, found under its owner by its field name.</summary>
        protected static T Part<T>(Component owner, string field) where T : Component
        {
            return owner.transform.Find(field).GetComponent<T>();
        }

        protected static void NoExceptions()
        {
            Assert.True(StandIn.Exceptions.Count == 0, string.Join("\n", StandIn.Exceptions));
        }
    }

    /// <summary>The bank: store prices, coin packages bought unpaid and paid.</summary>
    public class Bank : PaymentsTest
    {
        private BasePackageButton OpenBankAt(PurchaseType type)
        {
            BankWindow bank = Windows.ShowWindow(WindowType.Bank) as BankWindow;
            StandIn.Step();
            return Array.Find(bank._buttons, b => b.Type == type);
        }

        [Fact]
        public void BankListsItsPackagesWithTheStorePrices()
        {
            string[] crossed = { "0.99", "4.95", "9.90", "14.85" };
            BankWindow bank = Windows.ShowWindow(WindowType.Bank) as BankWindow;
            StandIn.Step();
            Assert.Equal(4, bank._buttons.Length);
            for (int i = 0; i < bank._buttons.Length; i++)
            {
                Assert.Equal((PurchaseType)i, bank._buttons[i].Type);
                Assert.Equal("$0.99", Part<TextMeshController>(bank._buttons[i], "realPrice").Text);
                Assert.Equal(crossed[i], Part<TextMeshController>(bank._buttons[i], "crossedPrice").Text);
            }
            NoExceptions();
        }

        [Fact]
        public void UnpaidPackageShowsPaymentFailedAndAddsNothingAndTheNextTryGoesThrough()
        {
            int coins = UserDataHolder.GetCoins();
            BasePackageButton package = OpenBankAt(PurchaseType.CoinsPackage2);

            Part<tk2dUIItem>(package, "buttonPurchase").Click();
            StandIn.Step();
            Assert.False(Windows.HasActiveWindow(WindowType.Bank));
            ErrorWindow error = UnityEngine.Object.FindObjectOfType<ErrorWindow>();
            Assert.Equal(LangManager.GetText(LangElement.PurchaseFailedMessage), error.MessageTextMesh.Text);
            Assert.Equal(coins, UserDataHolder.GetCoins());
            Assert.Equal(coins, PlayerPrefsSaver.ReadUserData().Coins);
            Assert.Equal(0f, PlayerPrefsSaver.ReadActionsData().TotalPurchased);

            // A failure ends the payment in progress, so the next request reaches the store.
            error.OkButton.Click();
            StandIn.Step();
            Part<tk2dUIItem>(OpenBankAt(PurchaseType.CoinsPackage1), "buttonPurchase").Click();
            StandIn.Step();
            Assert.True(Windows.HasActiveWindow(WindowType.Error));
            Assert.Equal(coins, UserDataHolder.GetCoins());
            NoExceptions();
        }

        [Fact]
        public void PaidPackageAddsSavesAndShowsTheCoinsAndRecordsThePurchase()
        {
            int coins = UserDataHolder.GetCoins();
            PurchaseData paid = null;
            Action<PurchaseData> onPaid = delegate(PurchaseData data) { paid = data; };
            ShopController.OnItemPurchaseSucceded += onPaid;
            BasePackageButton package = OpenBankAt(PurchaseType.CoinsPackage3);

            OpenIAB.StandInPays = true;
            Part<tk2dUIItem>(package, "buttonPurchase").Click();
            ShopController.OnItemPurchaseSucceded -= onPaid;
            StandIn.Step();

            Assert.Equal(coins + 1000, UserDataHolder.GetCoins());
            Assert.Equal(coins + 1000, PlayerPrefsSaver.ReadUserData().Coins);
            Assert.False(Windows.HasActiveWindow(WindowType.Bank));
            RewardWindow reward = UnityEngine.Object.FindObjectOfType<RewardWindow>();
            Assert.Equal("item_coins", reward.RewardIcon.SpriteName);
            Assert.Equal("1000", reward.RewardText.Text);
            // The store's details of the paid SKU are passed on.
            Assert.Equal(ShopTypes.Coins3, paid.Type);
            Assert.Equal("USD", paid.CurrencyCode);
            Assert.Equal(990000, paid.PriceInMicros);
            Assert.False(string.IsNullOrEmpty(paid.TransactionID));

            OffersdataModel offers = PlayerPrefsSaver.ReadActionsData();
            Assert.Equal(0.99f, offers.TotalPurchased);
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
            PaymentController payments = Preloader.Build().GetComponent<AppController>().PaymentController;
            string price = null;
            payments.OnQueryInventorySucceded += delegate { price = payments.GetPriceForPackage(PurchaseType.CoinsPackage4); };
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 20f));
            Assert.Equal("$0.99", price);
        }
    }

    /// <summary>The offers: when each appears, and the offer packages bought through the payment controller.</summary>
    public class Offers : PaymentsTest
    {
        [Fact]
        public void PaidNoviceOfferAddsCoinsAndBoostersAndRecordsTheFirstOffer()
        {
            int coins = UserDataHolder.GetCoins();
            int single = UserDataHolder.GetBonus(BonusTypes.Single);
            int line = UserDataHolder.GetBonus(BonusTypes.Line);
            int mixer = UserDataHolder.GetBonus(BonusTypes.Mixer);
            OfferWindow offer = Windows.ShowWindow(WindowType.Offers) as OfferWindow;
            offer.Init(OfferType.Novice);
            StandIn.Step();
            Assert.Equal("$0.99", Part<TextMeshController>(offer, "_priceTextMesh").Text);

            OpenIAB.StandInPays = true;
            Part<tk2dUIItem>(offer, "_buyButton").Click();
            StandIn.Step();

            Assert.Equal(coins + 50, UserDataHolder.GetCoins());
            UserData saved = PlayerPrefsSaver.ReadUserData();
            Assert.Equal(coins + 50, saved.Coins);
            Assert.Equal(new[] { single + 1, line + 1, mixer + 1 }, new[] { saved.SingeBonus, saved.LineBonus, saved.Tornados });
            Assert.True(PlayerPrefsSaver.ReadActionsData().IsFirstActionPurchased);
            // Two rewards, the boosters' on top of the coins'.
            Assert.Equal(2, Windows.WindowsCount());
            RewardWindow reward = UnityEngine.Object.FindObjectOfType<RewardWindow>();
            Assert.Equal("item_boosters", reward.RewardIcon.SpriteName);
            reward.OkButton.Click();
            StandIn.Step();
            Assert.Equal("50", UnityEngine.Object.FindObjectOfType<RewardWindow>().RewardText.Text);
            NoExceptions();
        }

        [Fact]
        public void EachOfferAppearsUnderItsConditions()
        {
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
    }

    /// <summary>The booster shop sells packages for coins.</summary>
    public class BoosterShop : PaymentsTest
    {
        [Fact]
        public void BoosterShopPagesAndSellsThePackageShownForCoins()
        {
            int coins = UserDataHolder.GetCoins();
            int tornados = UserDataHolder.GetBonus(BonusTypes.Mixer);
            BuyBonusWindow shop = Windows.ShowWindow(WindowType.BuyBonus) as BuyBonusWindow;
            shop.Init((int)BonusTypes.Replacer, delegate { });
            StandIn.Step();

            // Paging wraps: past the last offer comes the first, before the first the last.
            shop.NextButton.Click();
            Assert.Equal("190", shop.TextOffer1.Text);
            shop.PrevButton.Click();
            shop.PrevButton.Click();
            Assert.Equal("90", shop.TextOffer1.Text);
            Assert.Equal("230", shop.TextOffer2.Text);

            shop.BuyButton2.Click();
            StandIn.Step();
            Assert.Equal(coins - 230, UserDataHolder.GetCoins());
            Assert.Equal(tornados + 9, UserDataHolder.GetBonus(BonusTypes.Mixer));
            Assert.Equal(coins - 230, PlayerPrefsSaver.ReadUserData().Coins);
            Assert.False(Windows.HasActiveWindow(WindowType.BuyBonus));
            RewardWindow reward = UnityEngine.Object.FindObjectOfType<RewardWindow>();
            Assert.Equal("Wind", reward.RewardIcon.SpriteName);
            Assert.Equal("9", reward.RewardText.Text);
            NoExceptions();
        }
    }
}
