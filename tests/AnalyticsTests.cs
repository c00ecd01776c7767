using System.Collections.Generic;
using System.Linq;
using DallaVo;
using Firebase.Analytics;
using GameAnalyticsSDK;
using Template;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Analytics: the template's events reach the Firebase and GameAnalytics stand-ins, which record each call as a line.
    /// </summary>
    public class AnalyticsTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so these marks are per test, while the logs
        /// they index are shared.
        /// </summary>
        int firebaseMark, gameAnalyticsMark;

        /// <summary>A fresh install; the stand-ins' logs are read from here on.</summary>
        TestGame Launch()
        {
            // The stand-ins live for the whole test run, a new process starts with collection on.
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
            // The marks are taken before the game is created, so lines logged while it starts up
            // are included.
            firebaseMark = FirebaseAnalytics.Log.Count;
            gameAnalyticsMark = GameAnalytics.Log.Count;
            return new TestGame();
        }

        List<string> Firebase()
        {
            var lines = FirebaseAnalytics.Log.Skip(firebaseMark).ToList();
            firebaseMark = FirebaseAnalytics.Log.Count;
            return lines;
        }

        List<string> GameAnalyticsLines()
        {
            var lines = GameAnalytics.Log.Skip(gameAnalyticsMark).ToList();
            gameAnalyticsMark = GameAnalytics.Log.Count;
            return lines;
        }

        static int IndexOf(List<string> lines, string start)
        {
            // Returns -1 when no line starts with the prefix. The order checks below rely on that:
            // a missing line ranks first, so the ordering asserts alone would not catch it.
            return lines.FindIndex(line => line.StartsWith(start));
        }

        /// <summary>Turns the analytics consent over in the open GDPR settings (from the menu or the banner).</summary>
        static void ToggleAnalytics(TestGame game, string openButton)
        {
            // The one-second waits let each panel open or close before the next press.
            game.Do("press " + openButton, "wait 1", "press analyticsSwitch", "wait 1", "press closeButton", "wait 1");
        }

        [Fact]
        public void EventsBeforeConsentAreQueuedAndSentInOrderWhenAnalyticsAreAccepted()
        {
            var game = Launch();
            game.Do("wait 1");
            ToggleAnalytics(game, "settingsButton");
            game.Do("press startButton", "weapon 0", "wait 1", "pause", "resume");
            Assert.DoesNotContain(Firebase(), line => line.StartsWith("LogEvent") || line.StartsWith("SetUserId"));
            Assert.Empty(GameAnalyticsLines());

            // Turning analytics back on sends what was held back, in order: SetUserId before the
            // progression start, then StartMinigame, then Paused.
            ToggleAnalytics(game, "settingsButton");
            var firebase = Firebase();
            int start = IndexOf(firebase, "LogEvent Progression Status=Start First=Game");
            Assert.True(IndexOf(firebase, "SetUserId") < start && start >= 0);
            Assert.True(start < IndexOf(firebase, "LogEvent StartMinigame"));
            Assert.True(IndexOf(firebase, "LogEvent StartMinigame") < IndexOf(firebase, "LogEvent Paused"));
            Assert.Contains("NewProgressionEvent Start Game", GameAnalyticsLines());
        }

        [Fact]
        public void FirebaseGetsNamesAndKeysRewrittenAndValuesAsLongDoubleOrText()
        {
            var game = Launch();
            game.StartLevel();
            Firebase();
            GameAnalyticsLines();

            // Names and keys are rewritten. A leading digit or underscore gets an x_ prefix ("9a"
            // becomes x_9a, "_a" becomes x_a), and spaces and "!" become underscores ("level up!"
            // becomes level_up_). Float, decimal and long values print as plain numbers, the bool
            // prints as True, and the string is kept with its space. Session=1 is appended,
            // including for the null data.
            game.Manager<TemplateAnalyticsManager>().LogGameEvent("9a", new Dictionary<string, object>
            {
                { "_a", 3 }, { "my key", 2.5f }, { "price", 1.25m }, { "big", 5000000000L }, { "on", true }, { "name", "x y" },
            });
            game.Manager<TemplateAnalyticsManager>().LogGameEvent("level up!", null);

            Assert.Equal(new[]
            {
                "LogEvent x_9a x_a=3 my_key=2.5 price=1.25 big=5000000000 on=True name=x y Session=1",
                "LogEvent level_up_ Session=1",
            }, Firebase());
            // Neither name is one that GameAnalytics maps, so it gets nothing.
            Assert.Empty(GameAnalyticsLines());
        }

        [Fact]
        public void GameAnalyticsGetsProgressionDesignAndDebugEventsOnly()
        {
            var game = Launch();
            game.StartLevel();
            GameAnalyticsLines();
            var analytics = game.Manager<TemplateAnalyticsManager>();
            // Turns alternating key and value arguments into the event's data dictionary.
            void Log(string name, params object[] keysAndValues)
            {
                var data = new Dictionary<string, object>();
                for (int i = 0; i < keysAndValues.Length; i += 2)
                {
                    data[(string)keysAndValues[i]] = keysAndValues[i + 1];
                }
                analytics.LogGameEvent(name, data);
            }

            Log("Progression", "Status", "Start", "First", "World");
            Log("Progression", "Status", "Complete", "First", "World", "Second", "L2");
            Log("Progression", "Status", "Fail", "First", "World", "Second", "L2", "Third", "Boss", "Score", 7);
            Log("Progression", "Status", "Won", "First", "World", "Score", 7);
            // This call has no First level, the Design event with key "1" has no "0", and
            // "progression" is lowercase. None of the three appears among the expected lines
            // below.
            Log("Progression", "Status", "Start", "Second", "L2");
            Log("Design", "0", "Shop", "1", "Open", "Value", 2.5f);
            Log("Design", "0", "Shop", "2", "Skip");
            Log("Design", "1", "Open");
            Log("Debug", "Value", "oops");
            Log("progression", "Status", "Start", "First", "World");

            // Progression levels First, Second and Third join with ":". Score becomes score, and
            // an unknown status such as Won becomes Undefined. Design keys "0" and "1" form the
            // path and Value its value, but "0" followed by "2" gives only Shop. Debug becomes an
            // error event carrying its Value.
            Assert.Equal(new[]
            {
                "NewProgressionEvent Start World",
                "NewProgressionEvent Complete World:L2",
                "NewProgressionEvent Fail World:L2:Boss score=7",
                "NewProgressionEvent Undefined World score=7",
                "NewDesignEvent Shop:Open value=2.5",
                "NewDesignEvent Shop",
                "NewErrorEvent Debug oops",
            }, GameAnalyticsLines());
        }

        [Fact]
        public void WithdrawingConsentStopsDeliveryAndGivingItAgainResends()
        {
            var game = Launch();
            game.ToTheMenu();
            Firebase();
            GameAnalyticsLines();

            game.Do("press settingsButton", "wait 1");
            // Opening settings first makes the banner's gdprButton reachable. The toggle there
            // withdraws consent, so the game that follows logs only the two disable calls.
            ToggleAnalytics(game, "gdprButton");
            game.Do("press startButton", "weapon 0", "wait 1");
            Assert.Equal(new[] { "SetAnalyticsCollectionEnabled False" }, Firebase());
            Assert.Equal(new[] { "SetEnabledEventSubmission False" }, GameAnalyticsLines());

            ToggleAnalytics(game, "settingsButton");
            var firebase = Firebase();
            // Giving consent again re-enables collection first. The progression start of the game
            // played while it was off is then sent, on Firebase and on GameAnalytics.
            Assert.Equal("SetAnalyticsCollectionEnabled True", firebase[0]);
            Assert.Contains("LogEvent Progression Status=Start First=Game Session=1", firebase);
            Assert.Equal(new[] { "SetEnabledEventSubmission True", "NewProgressionEvent Start Game" }, GameAnalyticsLines());
        }

        [Fact]
        public void PlayerIdIsKeptAcrossLaunchesAndTheInstanceIdTokenCanBeEmailed()
        {
            var game = Launch();
            game.ToTheMenu();
            // The id set on Firebase is also GameAnalytics' custom id, set before Initialize.
            string userId = Firebase().Single(line => line.StartsWith("SetUserId ")).Substring("SetUserId ".Length);
            Assert.Equal(new[] { "SetCustomId " + userId, "Initialize" }, GameAnalyticsLines());

            game.Restart();
            var firebase = Firebase();
            Assert.Contains("SetUserId " + userId, firebase);
            Assert.Contains("SetCustomId " + userId, GameAnalyticsLines());

            string token = firebase.Single(line => line.StartsWith("GetTokenAsync ")).Substring("GetTokenAsync ".Length);
            // The token comes back on a background task and is handed over through the execution manager.
            string mail = "mailto:me@example.com?subject=Firebase%20Instance%20ID%20Token&body=" + token;
            // The token arrives on a background task, so the loop sleeps 5 ms, steps the engine
            // and sets the debug option again, until the opened URL is the expected mail. It gives
            // up after 200 tries, about one second of sleeping.
            for (int tries = 0; tries < 200 && EngineHost.OpenedUrls.LastOrDefault() != mail; tries++)
            {
                System.Threading.Thread.Sleep(5);
                EngineHost.Step();
                game.Manager<DebugManager>().SetOptionValue("Analytics Manager/Email Instance ID Token", "me@example.com");
            }
            Assert.Equal(mail, EngineHost.OpenedUrls.Last());
        }

        [Fact]
        public void APlayedGameSendsStartPauseContinueStopAdvertAndStoreEvents()
        {
            var game = Launch();
            game.StartLevel();
            game.Do("pause", "resume", "wait 10", "press noThanksButton", "wait 1", "press storeBasicButton");

            var firebase = Firebase();
            // Each prefix only has to appear somewhere in the slice. Their order is not checked.
            foreach (string start in new[]
            {
                "LogEvent Progression Status=Start First=Game Session=1", "LogEvent StartMinigame TimeInMenu=",
                "LogEvent AdvertRequested AdType=Interstitial", "LogEvent AdvertLoaded AdType=Interstitial", "LogEvent Paused Session=1",
                "LogEvent Continue State=Offered Reason=Interval", "LogEvent Progression Status=Fail First=Game Score=",
                "LogEvent MinigameCompleted Score=", "LogEvent StoreOpened ProductClass=Basic",
            })
            {
                Assert.True(IndexOf(firebase, start) >= 0, start);
            }
            string completed = firebase[IndexOf(firebase, "LogEvent MinigameCompleted")];
            // The completed event has to report level 0, a duration of at least one second, no
            // currency, a Failed reason and session 1 at the end.
            Assert.Matches(@"Score=\d+ Level=0 Duration=[1-9][0-9.]* Currency=0 Reason=Failed Session=1$", completed);
            Assert.Contains(GameAnalyticsLines(), line => line.StartsWith("NewProgressionEvent Fail Game score="));
        }
    }
}
