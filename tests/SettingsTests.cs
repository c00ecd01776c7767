/*
 * Drives a full test game through string commands on the test game: "press" a node, "wait"
 * seconds, "pause"/"resume" the application, or "type" a name. Each test then checks what the
 * player would notice. Opening the settings sets Time.timeScale to 0, and closing them sets it
 * back to 1. Sound, haptics and the name are saved and read back after a restart. Each application
 * pause writes an analytics event and the player prefs file, and stops the clock and the enemies.
 * Local notifications are scheduled on a pause only after a record, and all of them are dropped on
 * resume.
 */
using System.IO;
using System.Linq;
using DallaVo;
using DallaVo.LocalNotifications;
using DallaVo.Utilities;
using Firebase.Analytics;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsPauseTheGameAndClosingThemUnpausesIt()
        {
            // Each test builds a new game and brings it to the main menu first, so no state
            // carries over between tests.
            var game = new TestGame().ToTheMenu();

            // The one-second wait lets the open transition finish before the selector state and
            // time scale are read.
            game.Do("press settingsButton", "wait 1");
            Assert.True(game.Menu.settingsMenuSelector.CurrentBooleanState);
            Assert.Equal(0f, Time.timeScale);

            // An application pause and resume while the settings are open leaves the game paused.
            game.Do("pause", "resume", "wait 1");
            Assert.Equal(0f, Time.timeScale);

            // The close button is on screen only while the settings are open, so it is pressed
            // while they still are.
            game.Do("press settingsCloseButton", "wait 1");
            Assert.False(game.Menu.settingsMenuSelector.CurrentBooleanState);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void AButtonOfTheClosedSettingsIsNotOnScreenSoItsPressIsRefused()
        {
            var game = new TestGame().ToTheMenu();

            // The close button of the closed settings is not on screen, so the press returns
            // false. The settings button still works afterwards, so the refused press changed
            // nothing.
            Assert.False(game.Do("press settingsCloseButton"));
            game.Do("wait 1", "press settingsButton", "wait 1");
            Assert.Equal(0f, Time.timeScale);
        }

        [Fact]
        public void SettingsAndTheNameAreAppliedSavedAndShownAgainAfterARestart()
        {
            var game = new TestGame().ToTheMenu();
            game.Do("press settingsButton", "wait 1");

            // The sound press is accepted and mutes the listener. With sound off, the music button
            // takes no presses.
            Assert.True(game.Do("press soundButton"));
            Assert.Equal(0f, AudioListener.volume);
            Assert.False(game.Menu.soundEnabledSelector.CurrentBooleanState);
            Assert.False(game.Do("press musicButton"));

            Assert.True(game.Do("press hapticButton"));
            Assert.False(HapticFeedback.enabled);

            // The keyboard opens empty because no name has been saved yet.
            game.Do("press nameButton");
            Assert.Equal("", game.Manager<KeyboardManager>().Text);
            Assert.True(game.Do("type name Road Warrior"));
            Assert.Equal("Road Warrior", game.Menu.nameText.text.Value);
            game.Do("press settingsCloseButton", "wait 1");

            // The restart reloads everything from the saved prefs. The consent panel stays closed
            // because consent was already answered on the first launch.
            game.Restart();
            game.Do("wait 1");

            Assert.Null(game.Panel("uiscene_gdpr"));
            Assert.Equal(0f, AudioListener.volume);
            Assert.False(HapticFeedback.enabled);
            var menu = game.Menu;
            Assert.False(menu.soundEnabledSelector.CurrentBooleanState);
            // Music stays unpressable after the restart because sound is still off.
            Assert.False(menu.musicButton.pressEnabled.Value);
            Assert.False(menu.hapticEnabledSelector.CurrentBooleanState);
            Assert.Equal("Road Warrior", menu.nameText.text.Value);

            game.Do("press settingsButton", "wait 1", "press nameButton");
            // The keyboard opens pre-filled with the saved name.
            Assert.Equal("Road Warrior", game.Manager<KeyboardManager>().Text);

            game.Do("press soundButton");
            Assert.Equal(1f, AudioListener.volume);
            // Turning sound back on sets the volume to 1 and makes the music button pressable
            // again.
            Assert.True(menu.musicButton.pressEnabled.Value);
        }

        [Fact]
        public void PauseStopsTheGameClockResumeRestartsItAndAnalyticsLogsThePause()
        {
            var game = new TestGame().ToTheMenu();
            // Only log lines added after this count are searched. A pause at the menu logs the
            // time spent there, while a pause during a level logs the session instead.
            int logged = FirebaseAnalytics.Log.Count;
            game.Do("wait 1", "pause");
            Assert.Contains(FirebaseAnalytics.Log.Skip(logged), line => line.StartsWith("LogEvent Paused TimeInMenu="));
            game.Do("resume");

            game.StartLevel();
            Assert.Equal(GameController.State.Playing, game.Controller.CurrentState);
            logged = FirebaseAnalytics.Log.Count;
            // A marker pref is set just before the pause. Finding it in the data folder's
            // PlayerPrefs.json shows that the pause wrote the prefs to disk.
            PlayerPrefs.SetInt("SettingsTests", 1);

            game.Do("pause");
            Assert.Contains(FirebaseAnalytics.Log.Skip(logged), line => line.StartsWith("LogEvent Paused Session="));
            Assert.Contains("SettingsTests", File.ReadAllText(Path.Combine(game.DataFolder, "PlayerPrefs.json")));

            // The clock and the first live enemy's position are captured before two paused
            // seconds. Both must stay exactly the same.
            float clock = Time.time;
            Vector3 zombie = EngineHost.FindAll<Enemy>().First(enemy => enemy.IsActiveAndAlive).Position;
            game.Do("wait 2");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(clock, Time.time);
            Assert.Equal(zombie, EngineHost.FindAll<Enemy>().First(enemy => enemy.IsActiveAndAlive).Position);

            game.Do("resume", "wait 1");
            Assert.Equal(1f, Time.timeScale);
            // After the resume, Time.time moves past the captured value again.
            Assert.True(Time.time > clock);
        }

        [Fact]
        public void NotificationsAreScheduledOnPauseAfterARecordAndCancelledOnResume()
        {
            var game = new TestGame().ToTheMenu();
            var notifications = game.Manager<LocalNotificationManager>();

            // The launch menu is no record state: nothing is scheduled.
            game.Do("pause");
            // A pause at the launch menu, with no record set, schedules nothing.
            Assert.Empty(notifications.Scheduled);
            game.Do("resume");

            // A player with one game played before sets a record.
            PlayerPrefs.SetInt("GameManager_NumberOfPlays", 1);
            PlayerPrefs.Save();
            game.Restart();
            // The manager is fetched again so the checks read the restarted game's instance.
            notifications = game.Manager<LocalNotificationManager>();
            game.StartLevel();
            game.LoseLevel();
            game.Do("press noThanksButton", "wait 1");
            Assert.NotNull(game.Panel("uiscene_main_menu"));

            game.Do("pause");
            var data = game.Manager<DallaVo.DataManagement.DataManager>();
            // Builds the ten localised texts. The format "00" gives two-digit keys, so 1 becomes
            // notification_01 and 10 becomes notification_10.
            var texts = Enumerable.Range(1, 10).Select(n => data.ConvertLocalisationText("notification.notification_" + n.ToString("00"))).ToList();
            // Every notification carries the product name as title and a localised text from the
            // list, never a raw key. No text repeats. The first one fires after 24 * 60 = 1440
            // minutes, which is one day.
            Assert.InRange(notifications.Scheduled.Count, 2, 3);
            Assert.All(notifications.Scheduled, notification =>
            {
                Assert.Equal(Application.productName, notification.Title);
                Assert.DoesNotContain("notification_", notification.Text);
                Assert.Contains(notification.Text, texts);
            });
            Assert.Equal(notifications.Scheduled.Count, notifications.Scheduled.Select(notification => notification.Text).Distinct().Count());
            Assert.Equal(24 * 60, notifications.Scheduled[0].Delay.TotalMinutes);

            game.Do("resume");
            // The resume cancels every scheduled notification.
            Assert.Empty(notifications.Scheduled);
        }
    }
}
