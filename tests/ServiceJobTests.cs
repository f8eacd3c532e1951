// J3-J7, J20, J23, J24: services, promo code, purchases and the legacy shop, run from the start's menu scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using FB = Facebook.FB;

namespace Tests
{
    public class ServiceJobTests : MenuTest
    {
        /// <summary>
        /// Item 1 of the store's list, which the J23 tests buy through BuyCoinsButtons[1].
        /// VaultOfCoins is item 2, matched with button 2.
        /// </summary>
        static string BagOfCoins => Unibiller.AllPurchasableItems[1].Id;
        static string VaultOfCoins => Unibiller.AllPurchasableItems[2].Id;

        /// <summary>Runs frames for a while, for checks that something does NOT happen.</summary>
        static void StepFor(int frames = 40) => StepUntil(() => false, frames);

        [Fact]
        public void J20PromoCodeKnownShowsSuccessOtherShowsError()
        {
            // This baseline is taken before anything is sent, so promo requests left by earlier
            // tests don't count. The last check expects exactly two more, one for each code sent.
            int sent = PromoRequests();
            MenuHandler menu = OpenMenu();
            Tap(GameObject.Find("SettingsButton"));
            SettingsPanelScript settings = menu.SettingsPanel.GetComponent<SettingsPanelScript>();
            Tap(GameObject.Find("PromoButton"));
            PromoPopupScript promo = settings.PromoPopup;
            Assert.True(promo.SendPopup.activeSelf);

            // Writing the label's text directly stands in for typing the code.
            promo.InputLabel.text = "SPACE100";
            Tap(GameObject.Find("SendButton"));
            Assert.True(StepUntil(() => promo.SuccessPopup.activeSelf));
            Assert.False(promo.SendPopup.activeSelf);
            // The grant payload of a known code reaches the log as a line starting with "PROMO:".
            Assert.Contains("PROMO: {\"bones\":100}", Engine.Log);
            Tap(GameObject.Find("SuccessOkayButton"));

            promo.InputLabel.text = "NOSUCHCODE";
            Tap(GameObject.Find("SendButton"));
            Assert.True(StepUntil(() => promo.ErrorPopup.activeSelf));
            Assert.False(promo.SendPopup.activeSelf);
            // Both sends reached the promo endpoint, so the error popup comes from the server's
            // answer rather than from a request that never left.
            Assert.Equal(sent + 2, PromoRequests());
            Tap(GameObject.Find("ErrorOkayButton"));
            Tap(GameObject.Find("PromoBackButton"));
            Assert.False(promo.SendPopup.activeSelf);
        }

        /// <summary>
        /// Counts only POSTs whose URL starts with the promo endpoint followed by a query string.
        /// The count is taken inside a lock on the list object itself.
        /// </summary>
        static int PromoRequests()
        {
            lock (GameServer.Requests) return GameServer.Requests.Count(r => r.StartsWith("POST api.promo-service.example/common/promo/v01.php?"));
        }

        [Fact]
        public void J20TamperedPromoAnswerIsRefused()
        {
            MenuHandler menu = OpenMenu();
            PromoPopupScript promo = menu.SettingsPanel.GetComponent<SettingsPanelScript>().PromoPopup;
            Tap(GameObject.Find("SettingsButton"));
            Tap(GameObject.Find("PromoButton"));
            // Another grant put in the signed answer: the signature no longer matches and nothing is shown.
            string forged = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"bones\":100000}"));
            // The regex rewrites every "value":"…" string field in the answer body to the forged
            // base64 grant, and leaves the signature as it was.
            using (new Tamper(body => System.Text.RegularExpressions.Regex.Replace(body, "\"value\":\"[^\"]*\"", "\"value\":\"" + forged + "\"")))
            {
                promo.InputLabel.text = "SPACE100";
                Tap(GameObject.Find("SendButton"));
                // Waiting for the forged text in the log proves the edited answer arrived.
                // StepFor(10) then gives any popup time to appear before the checks.
                Assert.True(StepUntil(() => Engine.Log.Any(l => l.Contains(forged))));
                StepFor(10);
            }
            Assert.False(promo.SuccessPopup.activeSelf);
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("PROMO:"));
        }

        [Fact]
        public void J23CoinsAreAddedOnlyForAPaidPurchaseTheServerAccepts()
        {
            MenuHandler menu = OpenMenu();
            CurrencyShopHandler shop = menu.CurrencyShop;
            Assert.True(shop.UnibillIsInitialised);
            // Button 1's price label shows the store's price, which shows the store was
            // initialised before any purchase.
            Assert.Equal("283 RUB", shop.CoinsPrices[1].text);
            int coins = LogHandler.instance.BankCoins;

            // The store answers unpaid: the purchase starts, nothing is added.
            Tap(shop.BuyCoinsButtons[1].gameObject);
            // Tapping the buy button records the item id as a started purchase.
            Assert.Equal(BagOfCoins, Unibiller.PurchasesStarted.Last());
            // Forty frames with no completion must leave coins and the ads-off flag untouched.
            StepFor();
            Assert.Equal(coins, LogHandler.instance.BankCoins);
            Assert.False(LogHandler.instance.AdsOffFlag);

            // A completed purchase: its receipt passes the server's check, 300 coins, ads off, saved.
            Unibiller.CompletePurchaseForTest(BagOfCoins, "receipt-" + Guid.NewGuid());
            // Each run gets a distinct receipt string from a fresh Guid. The popup appears only
            // after the server accepts it.
            Assert.True(StepUntil(() => shop.AcceptCoinsPopup.activeSelf));
            // The bag adds 300 coins to the balance taken at the start.
            Assert.Equal(coins + 300, LogHandler.instance.BankCoins);
            Assert.True(LogHandler.instance.AdsOffFlag);
            // The ads-off flag is also written to PlayerPrefs as 1.
            Assert.Equal(1, PlayerPrefs.GetInt("AdsOffFlag"));
            Tap(GameObject.Find("AcceptCoinsCloseButton"));
            Assert.False(shop.AcceptCoinsPopup.activeSelf);
        }

        [Fact]
        public void J23TamperedPurchaseAnswerIsRefused()
        {
            MenuHandler menu = OpenMenu();
            int coins = LogHandler.instance.BankCoins;
            Tap(menu.CurrencyShop.BuyCoinsButtons[2].gameObject);
            // The answer's fields changed without its hash: refused.
            using (new Tamper(body => body.Replace("\"first\":\"1\"", "\"first\":\"0\"")))
            {
                // The purchase completes while the relay is active, so the answer reaches the game
                // with its "first" field changed from "1" to "0" but its hash unchanged. The test
                // waits for the hash-mismatch log line.
                Unibiller.CompletePurchaseForTest(VaultOfCoins, "receipt-" + Guid.NewGuid());
                Assert.True(StepUntil(() => Engine.Log.Contains("Error: Hashes not equal")));
            }
            // Once the relay is gone the balance and ads flag are still at their starting values.
            Assert.Equal(coins, LogHandler.instance.BankCoins);
            Assert.False(LogHandler.instance.AdsOffFlag);
        }

        [Fact]
        public void J24ShopSellsItemsAndUpgradesForBonesAndLocksUpgradesByRank()
        {
            OpenMenu();
            ShopHandler shop = UnityEngine.Object.FindObjectOfType<ShopHandler>();
            LogHandler lh = LogHandler.instance;
            // The test fixes the bones balance and rank so the prices and lock below are
            // predictable.
            lh.BankBones = 400;
            lh.CurrentRank = 1;
            Tap(GameObject.Find("BonusShopButton"));
            Assert.Equal("400", shop.BonesLabels[0].text);
            ShopCounterScript counter = shop.BuyPopup.GetComponent<ShopCounterScript>();

            // Two shields (112, 100 bones each) through the counter.
            ShopItemScript shield = shop.ItemsSection.GetComponentsInChildren<ShopItemScript>().Single(i => i.Item.Items[0] == 112);
            // Bonus slot 12 is where the test expects item 112 to be counted.
            int shields = lh.CurrentBonuses[12];
            Tap(shield.gameObject);
            // The counter starts at one and the Add tap makes it two. At 100 bones each that is
            // 400 − 200 = 200.
            Tap(counter.AddButton.gameObject);
            Tap(GameObject.Find("AcceptPurchaseButton"));
            Assert.Equal(200, lh.BankBones);
            Assert.Equal(shields + 2, lh.CurrentBonuses[12]);
            Assert.Equal("200", shop.BonesLabels[0].text);

            // An upgrade of rank 1 (200, level 1 -> 2 for 50); one of rank 2 (300) shows its lock.
            Tap(GameObject.Find("NextSectionButton"));
            ShopUpgradeScript[] upgrades = shop.UpgradesSection.GetComponentsInChildren<ShopUpgradeScript>();
            // The upgrade with id 200 belongs to rank 1 and is open. The one with id 300 needs
            // rank 2, so its locker shows "Rank 2".
            ShopUpgradeScript magnet = upgrades.Single(u => u.Upgrade.Id == 200), locked = upgrades.Single(u => u.Upgrade.Id == 300);
            Assert.False(magnet.Locker.activeSelf);
            Assert.True(locked.Locker.activeSelf);
            Assert.Equal("Rank 2", locked.LockerLabel.text);
            Tap(magnet.gameObject);
            Tap(GameObject.Find("AcceptPurchaseButton"));
            // Level 1 → 2 costs 50, so 200 − 50 = 150.
            Assert.Equal(150, lh.BankBones);
            Assert.Equal(2, lh.CurrentBonusUpgrades[ShopItemType.MAGNETUPDATE_TIME]);
            // The label then shows the next level's price, 100, and the new level is saved under
            // "Upgrade" plus the id.
            Assert.Equal("100", magnet.Price.text);
            Assert.Equal(2, PlayerPrefs.GetInt("Upgrade200"));

            lh.CurrentRank = 2;
            // Raising CurrentRank alone does not hide the locker. UpdateShop redraws the lock
            // states.
            shop.UpdateShop();
            Assert.False(locked.Locker.activeSelf);

            // Opened again, the shop keeps its rows; the bones packs show their names and store prices.
            int rows = shop.ItemsSection.transform.childCount;
            Tap(GameObject.Find("BonusShopCloseButton"));
            Tap(GameObject.Find("BonusShopButton"));
            Assert.Equal(rows, shop.ItemsSection.transform.childCount);
            // includeInactive is true so packs in a hidden section are found too. Index 1 is the
            // bag of bones.
            ShopBonesScript bag = shop.BonesSection.GetComponentsInChildren<ShopBonesScript>(true)[1];
            Assert.Equal(("Bag of bones", "10000 bones", "283.00 RUB"), (bag.NameLabel.text, bag.DescriptionLabel.text, bag.PriceLabel.text));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void J3J5J7MenuStartReachesAnalyticsPushAndAds()
        {
            // The call lists are static and shared across tests, so they are emptied before the
            // menu starts.
            Prime31.FlurryAnalytics.Logged.Clear();
            OneSignal.Calls.Clear();
            AdMobAndroid.Calls.Clear();
            // Privacy consent is stored before OpenMenu, so the menu starts with it already set.
            PlayerPrefs.SetInt("IsPrivacyAgree", 1);
            MenuHandler menu = OpenMenu();

            Assert.Contains("Init(YOUR_ONESIGNAL_APP_ID,YOUR_GOOGLE_PROJECT_NUMBER)", OneSignal.Calls);
            // The expected interstitial id is read from LogHandler by reflection.
            Assert.Contains("requestInterstital(" + AdId() + ")", AdMobAndroid.Calls);
            Assert.Contains(AdMobAndroid.Calls, c => c.StartsWith("createBanner(" + LogHandler.instance.AdBannerId_Android + ","));
            Assert.True(UnityEngine.Advertisements.Advertisement.isInitialized);
            Assert.Equal("YOUR_ANDROID_GAME_ID", UnityEngine.Advertisements.Advertisement.gameId);

            Tap(GameObject.Find("SettingsButton"));
            var names = Prime31.FlurryAnalytics.Logged.Select(c => c.ToString()).ToList();
            // The whole Flurry log is compared in order: session start, logging switch, the two
            // launch events, then the settings tap.
            Assert.Equal(new[] { "startSession YOUR_ANDROID_KEY_HERE", "setLogEnabled true", "logEvent application_launched", "logEvent application_session_time", "logEvent Button click [settings]" }, names);
            // The tap event carries the current bones balance as a string parameter.
            Assert.Equal("0", Prime31.FlurryAnalytics.Logged.Last().Parameters["bones"]);

            // A rewarded ad never fills: the callback says false and nothing is shown.
            Advertisement().Clear();
            // A nullable bool lets the check tell "callback said false" apart from "callback never
            // ran". Assert.False fails on null, so the callback must have run synchronously inside
            // ShowAd.
            bool? shown = null;
            AdsHandler.instance.ShowAd(s => shown = s);
            Assert.False(shown);
            Assert.Empty(Advertisement());
        }

        [Fact]
        public void J7ARewardedAdThatNeverFillsStillContinuesTheGame()
        {
            FB.AppEvents.Logged.Clear();
            Advertisement().Clear();
            GameStart.Register();
            // Three stars on levels 0–5 and a rating on level 6 make level 6 selectable as the
            // current level.
            for (int i = 0; i < 6; i++) LogHandler.instance.LevelRatings[i] = 3;
            LogHandler.instance.LevelRatings[6] = 1;
            LogHandler.instance.CurrentLevelId = 6;
            GameStart.Load("NoARGameSceneBone");
            Engine.Step();
            GameHandler gh = GameHandler.Instance;
            Tap(gh.HintPopup.OkButtonTween.gameObject);
            // After the hint is dismissed and Start is tapped, 36 frames pass before GameStarted
            // is expected.
            Tap(gh.StartShopHandler.StartButton);
            StepFor(36);
            Assert.True(gh.GameStarted);

            // Flying forward burns the fuel out: the fail popup offers the ad continue (first failure).
            UICamera.Press(gh.ForwardButton.gameObject, Vector2.zero, 1);
            // Holding the forward button, half-second steps are taken up to 200 times (100 s of
            // game time) until the fail popup opens.
            for (int i = 0; i < 200 && !gh.FailGamePopup.gameObject.activeSelf; i++) Engine.Step(0.5f);
            UICamera.Release(1);
            Assert.True(gh.FailGamePopup.AdContinueContainer.activeSelf);
            // On the first failure the popup offers the ad continue, and this taps it.
            Tap(gh.FailGamePopup.AdContinueContainer.transform.Find("AdContinue").gameObject);

            // No ad is shown, the callback says false, and the code continues the game all the same.
            Assert.Empty(Advertisement());
            Assert.False(gh.FailGamePopup.gameObject.activeSelf);
            // The Facebook "ShowAds" event is logged with type UnityAds even though no ad is
            // shown.
            Assert.Contains(FB.AppEvents.Logged, c => c.Name == "ShowAds" && (string)c.Parameters["type"] == "UnityAds");
            // Up to 300 frames are allowed for GameEnded to clear after the continue.
            for (int i = 0; i < 300 && gh.GameEnded; i++) Engine.Step();
            Assert.False(gh.GameEnded);
            Assert.Empty(Engine.Exceptions);
        }

        static List<string> Advertisement() => UnityEngine.Advertisements.Advertisement.ShowCalls;
        /// <summary>
        /// Public and non-public static fields are both searched. GetValue(null) works because the
        /// field is static.
        /// </summary>
        static string AdId() => (string)typeof(LogHandler).GetField("AD_INTERSTITIAL_ID_ANDROID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).GetValue(null);

        [Fact]
        public void J4FacebookLogsInstallOnceAndActivateOnPauseAndQuit()
        {
            FB.AppEvents.Logged.Clear();
            OpenMenu();
            Engine.Step();
            // On a first launch, AppInstall comes before the activation event, whose "pause"
            // parameter is false.
            Assert.Equal(new[] { "AppInstall", "fb_mobile_activate_app" }, FB.AppEvents.Logged.Select(c => c.Name));
            Assert.Equal(false, FB.AppEvents.Logged[1].Parameters["pause"]);

            Engine.Pause(true);
            Engine.Quit();
            // Pausing and quitting each add one more activation event with "pause" true.
            Assert.Equal(new object[] { true, true }, FB.AppEvents.Logged.Skip(2).Select(c => c.Parameters["pause"]));

            // Next launch: no second AppInstall.
            Engine.Reset();
            // Clearing the list after Reset means only the second launch's events are compared,
            // and they must not include AppInstall.
            FB.AppEvents.Logged.Clear();
            OpenMenu();
            Engine.Step();
            Assert.Equal(new[] { "fb_mobile_activate_app" }, FB.AppEvents.Logged.Select(c => c.Name));
        }

        [Fact]
        public void J6TheClockTakesTheServersTimeAndATamperedSignatureLeavesTheDevices()
        {
            int failed = 0;
            ServerTime.ServerTimeFailHandler fail = () => failed++;
            // The server's clock and the fail handler are both static, so they are saved here and
            // restored in the outer finally.
            Func<int> clock = GameServer.UnixTime;
            ServerTime.onFailGetTimeFromServer += fail;
            try
            {
                // The menu's ServerTime asks at once; LogHandler's clock takes the signed answer.
                GameServer.UnixTime = () => 1700000000;
                OpenMenu();
                // The device time is accepted as synced once it is within 60 s of the server's
                // fixed answer.
                Assert.True(StepUntil(() => Math.Abs(LogHandler.instance.CurrentTime - 1700000000) < 60));

                // Back from the background, one byte of the signature changed on the way: the device's clock stays.
                using (new Tamper(null, bytes => { bytes[^1] ^= 1; return bytes; }))
                {
                    // Resuming from the background makes ServerTime ask again. The relay flips the
                    // lowest bit of the answer's last byte, so the signature check fails.
                    Engine.Pause(false);
                    Assert.True(StepUntil(() => failed == 1));
                }
                // After the refusal the clock follows the device's own UTC time, to within 60 s.
                Assert.True(Math.Abs(LogHandler.instance.CurrentTime - DateTimeOffset.UtcNow.ToUnixTimeSeconds()) < 60);

                // The server can't be reached at all: that is reported as a failure too.
                var closed = new TcpListener(IPAddress.Loopback, 0);
                // Port 0 lets the OS pick a free port. Stopping the listener again leaves an
                // address where connections are refused.
                closed.Start();
                string server = Engine.ServerAddress;
                Engine.ServerAddress = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port;
                closed.Stop();
                try
                {
                    Engine.Pause(false);
                    Assert.True(StepUntil(() => failed == 2));
                }
                finally { Engine.ServerAddress = server; }
            }
            finally
            {
                GameServer.UnixTime = clock;
                ServerTime.onFailGetTimeFromServer -= fail;
            }
        }

        /// <summary>
        /// A test's man in the middle: points the engine's server address at a local relay that passes
        /// each request to the server stand-in and edits the answer's body on the way back.
        /// </summary>
        sealed class Tamper : IDisposable
        {
            /// <summary>
            /// Port 0 makes the OS choose the relay's port, which the constructor reads back from
            /// LocalEndpoint.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Field initialisers run before the constructor body, so this captures the real server
            /// address before the constructor redirects it. Relay forwards to it and Dispose
            /// restores it.
            /// </summary>
            readonly string server = Engine.ServerAddress;

            public Tamper(Func<string, string> editText, Func<byte[], byte[]> editBytes = null)
            {
                // When only a text edit is given, it is wrapped as a byte edit that decodes the
                // body as UTF-8, edits it and encodes it again.
                editBytes ??= b => Encoding.UTF8.GetBytes(editText(Encoding.UTF8.GetString(b)));
                listener.Start();
                Engine.ServerAddress = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
                // The background thread does not keep the process alive. The accept loop ends when
                // Stop makes AcceptTcpClient throw, and that exception is swallowed.
                new Thread(() =>
                {
                    try { while (true) Relay(listener.AcceptTcpClient(), editBytes); }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Each accepted connection carries one request. It is forwarded unchanged to the saved
            /// server, the full answer is read, the body is edited, and headers plus the new body
            /// are written back.
            /// </summary>
            void Relay(TcpClient client, Func<byte[], byte[]> edit)
            {
                using (client)
                using (var upstream = new TcpClient())
                {
                    var s = client.GetStream();
                    var request = ReadRequest(s);
                    var uri = new Uri(server);
                    upstream.Connect(uri.Host, uri.Port);
                    var u = upstream.GetStream();
                    u.Write(request);
                    var answer = new MemoryStream();
                    // CopyTo returns only when the server closes its side, so the whole answer is
                    // buffered before the split.
                    u.CopyTo(answer);
                    var all = answer.ToArray();
                    // The +4 skips the blank line. For "HTTP/1.1 200 OK\r\n\r\nX", IndexOf gives
                    // 15, so split is 19 and the body is "X".
                    int split = IndexOf(all, "\r\n\r\n") + 4;
                    var body = edit(all[split..]);
                    // Content-Length is rewritten to the edited body's length, so a body grown
                    // from 20 to 24 bytes is sent with "Content-Length: 24". This match is
                    // case-sensitive.
                    var head = System.Text.RegularExpressions.Regex.Replace(Encoding.ASCII.GetString(all, 0, split), @"Content-Length: \d+", "Content-Length: " + body.Length);
                    s.Write(Encoding.ASCII.GetBytes(head));
                    s.Write(body);
                }
            }

            static byte[] ReadRequest(NetworkStream s)
            {
                var buf = new List<byte>();
                while (IndexOf(buf.ToArray(), "\r\n\r\n") < 0) buf.Add((byte)s.ReadByte());
                var m = System.Text.RegularExpressions.Regex.Match(Encoding.ASCII.GetString(buf.ToArray()), @"Content-Length: (\d+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // The request's header lookup ignores case, and exactly that many body bytes are
                // read after the headers.
                for (int n = m.Success ? int.Parse(m.Groups[1].Value) : 0; n > 0; n--) buf.Add((byte)s.ReadByte());
                return buf.ToArray();
            }

            /// <summary>
            /// A plain left-to-right byte search that returns the first match's index, or −1 when
            /// there is none.
            /// </summary>
            static int IndexOf(byte[] b, string what)
            {
                var w = Encoding.ASCII.GetBytes(what);
                for (int i = 0; i + w.Length <= b.Length; i++) if (b.AsSpan(i, w.Length).SequenceEqual(w)) return i;
                return -1;
            }

            /// <summary>
            /// The address is restored first so new requests go to the real server. Stopping the
            /// listener then ends the accept thread.
            /// </summary>
            public void Dispose()
            {
                Engine.ServerAddress = server;
                listener.Stop();
            }
        }
    }
}
