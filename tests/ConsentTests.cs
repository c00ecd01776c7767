/*
 * Drives the consent flow through the TestGame harness by issuing scripted commands such as "wait
 * 1" and "press rejectButton", then checks panel visibility, the consent flags on the managers,
 * and the GameAnalytics log. Each test builds its own TestGame. AnalyticsSends probes whether
 * analytics is active by logging one progression event and seeing whether the log grew. The
 * consent panel's mode selector shows which screen is up: welcome, confirm, settings, access or
 * information. Restart checks that the answers given carry over to the next launch.
 */
using System.Linq;
using DallaVo;
using DallaVo.Utilities.Adverts;
using GameAnalyticsSDK;
using Template;
using UnityEngine;
using Xunit;
using GdprMode = Template.BaseTemplateGameManager.GdprMode;

namespace Game.Tests
{
    public class ConsentTests
    {
        /// <summary>
        /// Holds the consent flags the tests read: CompletedGdpr, AcceptedAllGdpr and
        /// AcceptedGdprAnalytics.
        /// </summary>
        static TemplateGameManager GameManager(TestGame game)
        {
            return game.Manager<TemplateGameManager>();
        }

        /// <summary>
        /// The null-conditional yields null when the consent panel is closed, and the cast keeps it
        /// null; callers that read fields from the result assume the panel is open.
        /// </summary>
        static UiDataPanelGdpr Gdpr(TestGame game)
        {
            return (UiDataPanelGdpr)game.Panel("uiscene_gdpr")?.Data;
        }

        /// <summary>An event logged now reaches the analytics SDK (analytics active) rather than its queue.</summary>
        static bool AnalyticsSends(TestGame game)
        {
            // The probe itself logs a progression start event, so every call adds an event that is
            // either sent or held back, and later log counts must take a fresh baseline.
            int before = GameAnalytics.Log.Count;
            game.Manager<TemplateAnalyticsManager>().LogProgressionStartGame();
            return GameAnalytics.Log.Count > before;
        }

        [Fact]
        public void AcceptOnFirstLaunchActivatesAnalyticsAndRecordsConsent()
        {
            var game = new TestGame();
            // One second lets the first-launch panel come up on its welcome screen, before any
            // answer exists.
            game.Do("wait 1");
            Assert.Equal(GdprMode.BasicWelcome, Gdpr(game).modeSelector.CurrentState);
            Assert.False(AnalyticsSends(game));

            // Accepting from the welcome screen closes both the panel and the banner, goes to the
            // main menu, and turns on consent, ads and analytics together.
            game.Do("press acceptButton", "wait 1");
            Assert.Null(game.Panel("uiscene_gdpr"));
            Assert.Null(game.Panel("uiscene_gdpr_banner"));
            Assert.NotNull(game.Panel("uiscene_main_menu"));
            Assert.True(GameManager(game).CompletedGdpr);
            Assert.True(GameManager(game).AcceptedAllGdpr);
            Assert.True(game.Manager<AdvertManager>().AcceptedAds);
            Assert.True(AnalyticsSends(game));
        }

        [Fact]
        public void RejectThenCloseShowsTheBannerAndLeavesAnalyticsDeactivated()
        {
            var game = new TestGame();
            // Reject does not close the panel; it moves it to the confirm screen with its two
            // switches.
            game.Do("wait 1", "press rejectButton");
            Assert.Equal(GdprMode.BasicConfirm, Gdpr(game).modeSelector.CurrentState);

            // With both switches pressed and the panel closed, consent counts as completed but
            // analytics and ads stay off, and the banner is left showing.
            game.Do("press analyticsSwitch", "press adsSwitch", "press closeButton", "wait 1");
            Assert.Null(game.Panel("uiscene_gdpr"));
            Assert.NotNull(game.Panel("uiscene_gdpr_banner"));
            Assert.True(GameManager(game).CompletedGdpr);
            Assert.False(GameManager(game).AcceptedGdprAnalytics);
            Assert.False(game.Manager<AdvertManager>().AcceptedAds);
            Assert.False(AnalyticsSends(game));

            // The banner's settings button opens the consent panel in Settings with the saved answers.
            game.Do("press settingsButton", "wait 1");
            Assert.Null(game.Panel("uiscene_gdpr_banner"));
            Assert.Equal(GdprMode.Settings, Gdpr(game).modeSelector.CurrentState);
            Assert.False(Gdpr(game).analyticsSwitch.state.Value);
            Assert.False(Gdpr(game).adsSwitch.state.Value);

            // Turning analytics back on activates it and sends what was queued.
            int before = GameAnalytics.Log.Count;
            game.Do("press analyticsSwitch", "press closeButton", "wait 1");
            Assert.Contains(GameAnalytics.Log.Skip(before), line => line.StartsWith("NewProgressionEvent Start"));
            Assert.True(AnalyticsSends(game));
        }

        [Fact]
        public void AnInvalidAddressKeepsSendDisabledAndAValidOneEnablesIt()
        {
            var game = new TestGame();
            // Settings, then information, then forget reaches the access screen in its delete-data
            // form.
            game.Do("wait 1", "press settingsButton", "press informationButton", "press forgetButton");
            Assert.Equal(GdprMode.Access, Gdpr(game).modeSelector.CurrentState);
            Assert.Equal("DELETE MY DATA", Gdpr(game).accessTitleText.text.Value);

            // An email with no name is refused, and so is a name with an address lacking a domain
            // suffix; Do returns false when the press does not go through.
            game.Do("type emailButton ann@example.com");
            Assert.False(game.Do("press sendButton"));
            game.Do("type nameButton Ann", "type emailButton ann@example");
            Assert.False(game.Do("press sendButton"));

            game.Do("type emailButton ann@example.com");
            Assert.True(game.Do("press sendButton"));
            // Single also asserts that exactly one URL was opened; the subject carries the advert
            // identifier, and the typed address appears percent-encoded.
            string mail = EngineHost.OpenedUrls.Single();
            Assert.StartsWith("mailto:dataprotection@requests.example?subject=Delete%20my%20data%20%5B" + game.Manager<AdvertManager>().Identifier, mail);
            Assert.Contains("ann%40example.com", mail);
            Assert.Equal(GdprMode.Information, Gdpr(game).modeSelector.CurrentState);

            // The policy link opens in the web view with the localised close label.
            game.Do("press policyButton");
            // The policy button passes its own URL to the web view, and the close label comes from
            // localisation.
            Assert.Equal(Gdpr(game).policyButton.Url, WebView.Url);
            Assert.StartsWith("https://", WebView.Url);
            Assert.Equal("CLOSE", WebView.CloseLabel);
        }

        [Fact]
        public void ConsentSurvivesARestart()
        {
            // Not answered: asked again on the next launch.
            var game = new TestGame();
            // A restart before any answer brings the panel back.
            game.Restart();
            game.Do("wait 1");
            Assert.NotNull(game.Panel("uiscene_gdpr"));
            // Rejecting and then turning off ads alone leaves analytics on as the saved answer.
            game.Do("press rejectButton", "press adsSwitch", "press closeButton", "wait 1");

            // Not everything accepted: not asked again, the banner shows, analytics is on as answered.
            game.Restart();
            game.Do("wait 1");
            Assert.Null(game.Panel("uiscene_gdpr"));
            Assert.NotNull(game.Panel("uiscene_gdpr_banner"));
            Assert.False(game.Manager<AdvertManager>().AcceptedAds);
            Assert.True(AnalyticsSends(game));

            // With the banner closed, the main menu's settings GDPR button opens the panel in Settings.
            game.Do("press closeButton", "wait 1", "press settingsButton", "wait 1");
            // Do returns true only if the settings screen's gdprButton could be pressed.
            Assert.True(game.Do("press gdprButton", "wait 1"));
            Assert.Null(game.Panel("uiscene_gdpr_banner"));
            Assert.Equal(GdprMode.Settings, Gdpr(game).modeSelector.CurrentState);
            // Turning ads back on means everything is now accepted, so after the next restart no
            // panel and no banner appear.
            game.Do("press adsSwitch", "press closeButton", "wait 1");

            game.Restart();
            game.Do("wait 1");
            Assert.Null(game.Panel("uiscene_gdpr"));
            Assert.Null(game.Panel("uiscene_gdpr_banner"));
            Assert.NotNull(game.Panel("uiscene_main_menu"));
            Assert.True(game.Manager<AdvertManager>().AcceptedAds);
        }
    }
}
