/*
 * Drives a TestGame through levels, waits and panel presses to check when the continue offer,
 * interstitials, rewarded coins and the extra life appear, and when StopGame refuses to run.
 * Advert pacing is set through the Value fields of TemplateExperimentManager before the turns that
 * read them. Interstitials are detected through GameManager.GameCountSinceAdvert dropping to 0.
 * Panels are checked by text, either through Screen or through TestGame.Panel. Firebase's log is
 * static and shared across tests, so its lines are read only past a count taken just before the
 * action under test.
 */
using System;
using System.IO;
using System.Linq;
using Template;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The template's adverts: continue offer, interstitial pacing, rewarded coins and the extra life.
    /// </summary>
    public class AdvertTests
    {
        /// <summary>The open panels as the host prints them, on one line.</summary>
        static string Screen()
        {
            // Print writes the panels over several lines. Splitting on null separators splits on
            // any whitespace, and RemoveEmptyEntries drops the runs, so "a \n  b" becomes "a b"
            // and asserts can match text that spans lines or indentation.
            var output = new StringWriter();
            Example.Panels.Print(output);
            return string.Join(" ", output.ToString().Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>A level ends with NextTurn; true when it showed an interstitial (which resets the games since one).</summary>
        static bool NextTurnShowsInterstitial(TestGame game)
        {
            game.Find<GameManager>().NextTurn(null);
            // The wait lets the turn finish before the count is read. As the last test shows,
            // NextTurn has not completed right after the call while an interstitial is due.
            game.Do("wait 0.1");
            return game.Find<GameManager>().GameCountSinceAdvert == 0;
        }

        [Fact]
        public void ContinueAfterGameOverRestartsTheSameLevel()
        {
            var game = new TestGame();
            game.StartLevel();
            int level = game.Controller.CurrentLevel;
            game.LoseLevel();
            // This is the first loss of the game, so the continue panel opens. With a score of 1
            // that equals the high score, it selects NewRecord.
            Assert.Contains("uiscene_continue: continueState=Continue menuSelector=NewRecord", Screen());
            Assert.Contains("score=1 highScore=1", Screen());

            // Right after the press, time is stopped and audio is muted. Both are checked to be
            // back at 1 once play has resumed.
            Example.Panels.Press("continueButton");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0f, AudioListener.volume);

            // Once play has resumed, the level number must be the one that was lost, so continuing
            // does not advance or reset the level.
            game.Do("wait 0.1", "weapon 0", "wait 1");
            Assert.Null(game.Panel("uiscene_continue"));
            Assert.Equal(GameController.State.Playing, game.Controller.CurrentState);
            Assert.Equal(level, game.Controller.CurrentLevel);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1f, AudioListener.volume);
        }

        [Fact]
        public void NoThanksShowsTheDueInterstitialThenTheMenuAndResetsTheScore()
        {
            var game = new TestGame();
            var experiments = game.Manager<TemplateExperimentManager>();
            // With both block times at 0 and an initial count of 1, the one lost game makes an
            // interstitial due. Pressing No thanks then shows it, which drops GameCountSinceAdvert
            // from 1 to 0.
            experiments.FirstSessionAdvertBlockTime.Value = 0;
            experiments.AdvertBlockTime.Value = 0;
            experiments.InitialAdvertAfterGameCount.Value = 1;
            game.StartLevel();
            game.LoseLevel();
            var manager = game.Find<GameManager>();
            Assert.Equal(1, manager.Score);
            Assert.Equal(1, manager.GameCountSinceAdvert);

            game.Do("press noThanksButton", "wait 0.1");
            Assert.Equal(0, manager.GameCountSinceAdvert);
            Assert.Null(game.Panel("uiscene_continue"));
            Assert.Contains("stateSelector=NewRecord", Screen());
            // Going back to the menu moves the score of 1 into PreviousScore and zeroes Score.
            Assert.Equal(0, manager.Score);
            Assert.Equal(1, manager.PreviousScore);
        }

        [Fact]
        public void TheSecondGameOverOfAGameOffersNoContinueButTheNextGameDoes()
        {
            var game = new TestGame();
            game.StartLevel();
            game.LoseLevel();
            // The first loss is continued, so the second loss of the same game must skip the
            // continue panel and open the main menu. A new game from startButton is offered a
            // continue again.
            game.Do("press continueButton", "weapon 0", "wait 1");
            game.LoseLevel();
            Assert.Null(game.Panel("uiscene_continue"));
            Assert.NotNull(game.Panel("uiscene_main_menu"));

            game.Do("press startButton", "weapon 0", "wait 1");
            game.LoseLevel();
            Assert.NotNull(game.Panel("uiscene_continue"));
        }

        [Fact]
        public void InterstitialsWaitForTheBlockTimeThenTheIntervalOrTheGameCount()
        {
            var game = new TestGame();
            game.StartLevel();
            var experiments = game.Manager<TemplateExperimentManager>();
            // First only the regular block time (60) is set, then only the first-session one. Each
            // holds back the interstitial even though the game counts are low. With AdvertInterval
            // at 0, only the block times stop it.
            experiments.FirstSessionAdvertBlockTime.Value = 0;
            experiments.AdvertBlockTime.Value = 60;
            experiments.AdvertInterval.Value = 0;
            experiments.InitialAdvertAfterGameCount.Value = 2;
            experiments.AdvertAfterGameCount.Value = 1;
            Assert.False(NextTurnShowsInterstitial(game));
            experiments.AdvertBlockTime.Value = 0;
            experiments.FirstSessionAdvertBlockTime.Value = 60;
            Assert.False(NextTurnShowsInterstitial(game));

            // Games since the last advert: the initial count until the first interstitial, then the regular one.
            // The turn after an interstitial only requests the next one.
            experiments.FirstSessionAdvertBlockTime.Value = 0;
            experiments.InitialAdvertAfterGameCount.Value = 5;
            Assert.False(NextTurnShowsInterstitial(game));
            Assert.True(NextTurnShowsInterstitial(game));
            // After the interstitial, the regular count of 3 applies. The first turn is the
            // request, the next shows nothing, and the third shows one.
            experiments.AdvertAfterGameCount.Value = 3;
            NextTurnShowsInterstitial(game);
            Assert.False(NextTurnShowsInterstitial(game));
            Assert.True(NextTurnShowsInterstitial(game));

            // The interval since the last advert, with the game count out of reach.
            experiments.AdvertInterval.Value = 2;
            experiments.AdvertAfterGameCount.Value = 0;
            NextTurnShowsInterstitial(game);
            Assert.False(NextTurnShowsInterstitial(game));
            // The two-second wait makes the interval elapse, and the next turn shows an
            // interstitial without reaching any game count.
            game.Do("wait 2");
            Assert.True(NextTurnShowsInterstitial(game));
        }

        [Fact]
        public void TheRewardButtonPlaysARewardedAdvertAndAddsCoins()
        {
            // The game is restarted before the store, so the analytics lines carry Session=2. That
            // tag is stripped below, along with the LogEvent prefix.
            var game = new TestGame().ToTheMenu();
            game.Restart();
            game.ThroughTheStore();
            var store = game.Manager<TemplateStoreManager>();
            int logged = Firebase.Analytics.FirebaseAnalytics.Log.Count;

            game.Do("press rewardButton", "wait 0.1");
            // After one reward, Currency equals exactly one RewardCurrency, and the panel shows
            // that amount.
            Assert.Equal(store.RewardCurrency, store.Currency);
            Assert.Contains("currency=" + store.RewardCurrency, Screen());
            // Only advert lines logged after the press are compared, and in order. Start, reward
            // and served come first, then the request and load of the next rewarded advert.
            Assert.Equal(new[] { "AdvertStarted AdType=VideoReward Reason=Store", "AdvertRewardGiven AdType=VideoReward Reward=reward Amount=1",
                "AdvertServed AdType=VideoReward Reason=Store Status=Default UnavailableReason=None", "AdvertRequested AdType=VideoReward",
                "AdvertLoaded AdType=VideoReward" }, Firebase.Analytics.FirebaseAnalytics.Log.Skip(logged).Where(line => line.Contains("Advert"))
                .Select(line => line.Replace("LogEvent ", "").Replace(" Session=2", "")));
        }

        [Fact]
        public void ExtraLifeIsOfferedAtTheInitialGameCountThenAtEachRepeat()
        {
            var game = new TestGame();
            var experiments = game.Manager<TemplateExperimentManager>();
            // Game 2 is the first one offered an extra life. The No thanks after losing game 1
            // leads to the menu for game 2, which already shows the offer.
            experiments.InitialExtraLifeAtGameCount.Value = 2;
            game.StartLevel();
            game.LoseLevel();
            game.Do("press noThanksButton", "wait 0.1");
            Assert.Contains("extraLifeSelector=On", Screen());

            // Each NextTurn counts a game (games 2 to 10): game 2 only, then from game 2 every 3, then every 3.
            var offers = new bool[9];
            for (int i = 0; i < offers.Length; i++)
            {
                // The settings are changed before each read, and NextTurn runs after it. So each
                // entry is read at games 2 to 10 in turn. With an initial count of 2 and a repeat
                // of 3, offers come at 2, 5 and 8. With the initial count set to 0 from game 8 on,
                // only 9 of the remaining games is offered.
                experiments.ExtraLifeAtGameCount.Value = i < 3 ? 0 : 3;
                experiments.InitialExtraLifeAtGameCount.Value = i < 6 ? 2 : 0;
                offers[i] = game.GameManagerProperty<bool>("ExtraLifeAvailable");
                game.Find<GameManager>().NextTurn(null);
            }
            Assert.Equal(new[] { true, false, false, true, false, false, false, true, false }, offers);

            // Game 11: offered, and once taken (a rewarded advert) not again in this game.
            experiments.ExtraLifeAtGameCount.Value = 11;
            Assert.True(game.GameManagerProperty<bool>("ExtraLifeAvailable"));
            int logged = Firebase.Analytics.FirebaseAnalytics.Log.Count;
            game.Do("press extraLifeButton", "wait 0.1");
            // Taking the extra life serves a rewarded advert with Reason ExtraLife, and the offer
            // is then withdrawn for the rest of the game.
            Assert.Contains(Firebase.Analytics.FirebaseAnalytics.Log.Skip(logged), line => line.StartsWith("LogEvent AdvertServed AdType=VideoReward Reason=ExtraLife"));
            Assert.False(game.GameManagerProperty<bool>("ExtraLifeAvailable"));
            Assert.Contains("extraLifeSelector=Off", Screen());
        }

        [Fact]
        public void StopGameThrowsOutsideAGameAndWhileTheNextTurnAdvertShows()
        {
            var game = new TestGame();
            var manager = game.Find<GameManager>();
            // Before any level the manager is in its Reset state, and StopGame throws with this
            // exact message.
            var error = Assert.Throws<InvalidOperationException>(() => manager.StopGame(TemplateGameManager.StopGameReason.Failed));
            Assert.Equal("Game cannot be stopped in the: Reset: state", error.Message);

            var experiments = game.Manager<TemplateExperimentManager>();
            experiments.FirstSessionAdvertBlockTime.Value = 0;
            experiments.AdvertBlockTime.Value = 0;
            // An interstitial is due after one game, so NextTurn does not complete at once.
            // StopGame called in that window throws.
            experiments.InitialAdvertAfterGameCount.Value = 1;
            game.StartLevel();
            manager.NextTurn(null);
            error = Assert.Throws<InvalidOperationException>(() => manager.StopGame(TemplateGameManager.StopGameReason.Failed));
            Assert.StartsWith("NextTurn() has been called and has not yet complete", error.Message);
        }
    }
}
