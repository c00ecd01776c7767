/*
 * Tests the standalone template game manager alone, with no game scenes. Each test boots a fresh
 * engine host into its own temp folder. The boot object holds the template initialiser and a small
 * manager subclass whose overrides let a test turn advert requests, interstitial display and the
 * welcome mode on or off. The short helpers read the UI manager's open panels, the splash root
 * object and the analytics log. They cover the consent flow before load completes, interstitial
 * spacing and video reward callbacks, every consent panel mode, and a game analytics event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DallaVo.Ui;
using DallaVo.Utilities.Adverts;
using Firebase.Analytics;
using Template;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StandaloneTests
    {
        /// <summary>The smallest game on the standalone template: it only says what it allows.</summary>
        class TestGameManager : StandaloneTemplateGameManager
        {
            public bool allowAdverts, canShow = true, basicWelcome = true;
            public int loadCompleted;
            public override bool GdprBasicWelcome => basicWelcome;
            protected override bool AllowRequestAdvert(AdType adType) => allowAdverts || base.AllowRequestAdvert(adType);
            protected override bool CanShowInterstitial(AdvertServedReason reason) => canShow;
            protected override void OnLoadComplete() => loadCompleted++;
            public bool Applicable => InterstitialApplicable;
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own data folder. A
        /// second Launch in the same test reuses that folder and so sees what the first launch
        /// saved.
        /// </summary>
        string folder = Path.Combine(Path.GetTempPath(), "standalone-tests-" + Guid.NewGuid().ToString("N"));
        TestGameManager game;

        /// <summary>Starts the game as a game's boot scene would: its initialiser and game manager on one object.</summary>
        void Launch(bool allowAdverts = false, bool basicWelcome = true)
        {
            // The engine is reset before each launch, so managers from an earlier launch are gone.
            // The screen is set to 1080 by 1920 and the layer names come from the game's enum.
            Directory.CreateDirectory(folder);
            EngineHost.Reset();
            EngineHost.Configure(1080, 1920, folder, Enum.GetNames(typeof(GameEnums.Layer)));
            // The analytics log is cleared so Logged only sees events from this launch.
            FirebaseAnalytics.Log.Clear();
            var boot = new GameObject("Boot");
            // Both components are added while the object is inactive, so they are both in place
            // when it activates. Activation starts them, and one second of running lets startup
            // proceed.
            boot.SetActive(false);
            boot.AddComponent<StandaloneTemplateInitialiser>();
            game = boot.AddComponent<TestGameManager>();
            game.allowAdverts = allowAdverts;
            game.basicWelcome = basicWelcome;
            boot.SetActive(true);
            EngineHost.Run(1f);
        }

        UiManager Ui => game.GetComponent<UiManager>();
        AdvertManager Adverts => game.AdvertManager;
        /// <summary>
        /// Gives null when no consent panel is open. The tests use that null to check the panel has
        /// closed.
        /// </summary>
        UiDataPanelGdpr Consent => (UiDataPanelGdpr)Ui.OpenPanels.FirstOrDefault(panel => panel.SceneName == "uiscene_gdpr")?.Data;
        bool Banner => Ui.OpenPanels.Any(panel => panel.SceneName == "uiscene_gdpr_banner");
        /// <summary>
        /// First throws if the root object named LogoSplash is missing, so this only works once the
        /// template has created it.
        /// </summary>
        bool Splash => EngineHost.RootObjects.First(o => o.name == "LogoSplash").activeSelf;
        /// <summary>
        /// Matches by prefix, so a test can check an event and its leading parameters without the
        /// rest of the line.
        /// </summary>
        bool Logged(string line) => FirebaseAnalytics.Log.Any(entry => entry.StartsWith("LogEvent " + line));

        /// <summary>
        /// One frame is stepped after the press so its effects are applied before the caller's
        /// assertions. The return value says whether the UI accepted the press.
        /// </summary>
        bool Press(string node)
        {
            bool pressed = Ui.Press(node);
            EngineHost.Step();
            return pressed;
        }

        [Fact]
        public void StartupRequestsAllowedAdvertsAndWaitsForConsentBeforeLoadComplete()
        {
            // On the first launch the panel opens in basic welcome mode. Load completion and the
            // splash wait for an answer. All three advert types are already requested because this
            // manager allows them.
            Launch(allowAdverts: true);
            Assert.Equal(BaseTemplateGameManager.GdprMode.BasicWelcome, Consent.modeSelector.CurrentState);
            Assert.Equal(0, game.loadCompleted);
            Assert.True(Splash);
            Assert.True(Adverts.HasAdvert(AdType.Banner) && Adverts.HasAdvert(AdType.VideoReward) && Adverts.HasAdvert(AdType.Interstitial));

            // Rejecting switches to the confirm mode. With the analytics switch toggled there,
            // accepting leaves analytics consent false.
            Press("rejectButton");
            Assert.Equal(BaseTemplateGameManager.GdprMode.BasicConfirm, Consent.modeSelector.CurrentState);
            Press("analyticsSwitch");
            Press("acceptButton");
            // Half a second after the accept, the panel is closed, the banner is shown, load has
            // completed once and the splash is hidden.
            EngineHost.Run(0.5f);
            Assert.Null(Consent);
            Assert.True(Banner);
            Assert.Equal(1, game.loadCompleted);
            Assert.False(Splash);
            Assert.False(game.AcceptedGdprAnalytics);

            // Next launch: consent was answered but not all accepted, so only the banner; adverts refused by default.
            Launch();
            Assert.Null(Consent);
            Assert.True(Banner);
            Assert.Equal(1, game.loadCompleted);
            Assert.False(Splash);
            Assert.False(Adverts.HasAdvert(AdType.Banner) || Adverts.HasAdvert(AdType.VideoReward) || Adverts.HasAdvert(AdType.Interstitial));
        }

        [Fact]
        public void InterstitialsAreSpacedAndVideoRewardsReportTheirEnd()
        {
            Launch(allowAdverts: true);
            Press("acceptButton");
            string result = null;
            bool Interstitial() => game.ShowInterstitial(AdvertServedReason.StopGame, () => result = "complete", error => result = "fail");
            bool Video() => game.ShowVideoReward(AdvertServedReason.Bonus, () => result = "complete", () => result = "cancel", error => result = "fail");

            // Right after consent, no interstitial is shown.
            Assert.False(Interstitial());
            EngineHost.Run(62f);
            Assert.False(Interstitial()); // first session: blocked for 90 s although the interval has passed
            // After 62 + 30 = 92 seconds the first-session block has passed, so only canShow still
            // stops the advert.
            EngineHost.Run(30f);
            game.canShow = false;
            Assert.False(Interstitial());
            game.canShow = true;

            // The display outcome set on the advert manager decides how the next advert ends. Here
            // it ends in an error, which runs the failure callback.
            Adverts.DisplayOutcome = AdvertServedStatus.Error;
            Assert.True(Interstitial());
            EngineHost.Step();
            Assert.Equal("fail", result);
            Assert.True(game.Applicable); // a failure does not restart the interval
            // Eleven seconds covers the 10 second re-request that follows a failure.
            EngineHost.Run(11f); // requested again 10 s after a failure
            Adverts.DisplayOutcome = AdvertServedStatus.Cancelled;
            // A cancelled interstitial still runs the completion callback, not an error.
            Assert.True(Interstitial());
            EngineHost.Step();
            Assert.Equal("complete", result);
            Assert.False(game.Applicable); // a cancel does

            // The cancel's request waits 1 s: the video's own delayed request is dropped meanwhile.
            Adverts.DisplayOutcome = AdvertServedStatus.Default;
            Assert.True(Video());
            EngineHost.Run(2f);
            Assert.Equal("complete", result);
            Assert.False(Adverts.HasAdvert(AdType.VideoReward));
            Assert.True(Adverts.HasAdvert(AdType.Interstitial));

            // Straight after the video completes, the next video call is refused. It is accepted
            // again one frame later.
            Assert.False(Video());
            EngineHost.Step();
            Adverts.DisplayOutcome = AdvertServedStatus.Cancelled;
            Assert.True(Video());
            EngineHost.Run(2f);
            // A cancelled video, unlike an interstitial, runs the cancel callback.
            Assert.Equal("cancel", result);
            Adverts.DisplayOutcome = AdvertServedStatus.Error;
            Assert.True(Video());
            EngineHost.Step();
            Assert.Equal("fail", result);

            Adverts.DisplayOutcome = AdvertServedStatus.Default;
            // After the 61 second wait the interval since the cancel has passed, so the
            // interstitial shows again.
            EngineHost.Run(61f);
            result = null;
            Assert.True(Interstitial());
            EngineHost.Step();
            Assert.Equal("complete", result);
            Assert.False(game.Applicable); // so does a completion

            // Every attempt is logged with its type and reason. An error outcome also records the
            // unavailable reason and the error text.
            Assert.True(Logged("AdvertStarted AdType=Interstitial Reason=StopGame"));
            Assert.True(Logged("AdvertServed AdType=Interstitial Reason=StopGame Status=Error UnavailableReason=None Error=no fill"));
            Assert.True(Logged("AdvertServed AdType=Interstitial Reason=StopGame Status=Cancelled"));
            Assert.True(Logged("AdvertServed AdType=VideoReward Reason=Bonus Status=Default"));
            Assert.True(Logged("AdvertServed AdType=VideoReward Reason=Bonus Status=Cancelled"));
            Assert.True(Logged("AdvertServed AdType=VideoReward Reason=Bonus Status=Error"));
        }

        [Fact]
        public void ConsentPanelButtonsAgeCheckSettingsAndPause()
        {
            // With the basic welcome off, the panel opens at the age check instead.
            Launch(basicWelcome: false);
            Assert.Equal(BaseTemplateGameManager.GdprMode.AgeConfirm, Consent.modeSelector.CurrentState);
            // Until the age switch is pressed, both the accept button and the ads switch refuse
            // presses.
            Assert.False(Press("acceptButton"));
            Assert.False(Press("adsSwitch"));
            Press("ageSwitch");
            Assert.True(game.GdprAgeConfirmed);
            Assert.True(Consent.acceptButton.Enabled && Consent.adsSwitch.Enabled);

            // Settings, then information, lead to the information mode, where the policy button
            // opens a web view.
            Press("settingsButton");
            Press("informationButton");
            Assert.Equal(BaseTemplateGameManager.GdprMode.Information, Consent.modeSelector.CurrentState);
            DallaVo.WebView.OpenWebView(null, null, null, false, false);
            Press("policyButton");
            Assert.NotNull(DallaVo.WebView.Url);
            // The forget button opens the access form. Send is refused until a name and an email
            // have been typed.
            Press("forgetButton");
            Assert.Equal(BaseTemplateGameManager.GdprMode.Access, Consent.modeSelector.CurrentState);
            Assert.False(Press("sendButton"));
            Ui.TypeText("nameButton", "Ann");
            Ui.TypeText("emailButton", "ann@example.com");
            // Sending opens a mail URL and returns to the information mode. Back then leads to the
            // settings mode.
            Press("sendButton");
            Assert.StartsWith("mailto:gdpr@privacy.example?subject=Delete%20my%20data", EngineHost.OpenedUrls.Last());
            Assert.Equal(BaseTemplateGameManager.GdprMode.Information, Consent.modeSelector.CurrentState);
            Press("backButton");
            Assert.Equal(BaseTemplateGameManager.GdprMode.Settings, Consent.modeSelector.CurrentState);

            // While the application is paused, the identifier text is unassigned and the forget
            // button is disabled. After the resume and one frame, the text shows the advert
            // manager's identifier.
            EngineHost.ApplicationPause(true);
            Assert.False(Consent.idfaText.text.Assigned || Consent.forgetButton.Enabled);
            EngineHost.ApplicationPause(false);
            EngineHost.Step();
            Assert.Equal(Adverts.Identifier, Consent.idfaText.text.Value);

            // With analytics and ads both switched on, closing finishes consent with everything
            // accepted, so no banner appears.
            Press("analyticsSwitch");
            Press("adsSwitch");
            Press("closeButton");
            EngineHost.Step();
            Assert.Null(Consent);
            Assert.False(Banner);
            Assert.True(game.AcceptedAllGdpr && game.CompletedGdpr);

            bool done = false;
            // Opening the settings later returns true, and the callback runs within the next
            // frame.
            Assert.True(game.ShowGdprSettings(() => done = true));
            EngineHost.Step();
            Assert.True(done);
            Assert.Equal(BaseTemplateGameManager.GdprMode.Settings, Consent.modeSelector.CurrentState);
            // Turning ads off and closing brings back the banner and clears ad consent.
            Press("adsSwitch");
            Press("closeButton");
            EngineHost.Step();
            Assert.Null(Consent);
            Assert.True(Banner); // ad consent withdrawn
            Assert.False(Adverts.AcceptedAds);

            // Pressing settings on the banner replaces the banner with the consent panel.
            Press("settingsButton"); // the banner's
            Assert.False(Banner);
            Assert.NotNull(Consent);

            // Once consent no longer applies, ShowGdprSettings refuses and leaves no panel open.
            Adverts.GdprApplicable = false;
            Press("closeButton");
            EngineHost.Step();
            Assert.False(game.ShowGdprSettings());
            EngineHost.Step();
            Assert.Null(Consent);
        }

        [Fact]
        public void LogAnalyticsSendsAGameEvent()
        {
            Launch();
            Press("acceptButton");
            // The game's parameters are logged with the session number added after them.
            game.LogAnalytics("level_up", new Dictionary<string, object> { { "Level", 3 } });
            Assert.Equal("LogEvent level_up Level=3 Session=1", FirebaseAnalytics.Log.Last());
        }
    }
}
