/*
 * Writes a text snapshot of the running game to a writer: one status line with time, pause, state,
 * level, zombie count and coins, then the visible on-screen texts, then only what changed since
 * the previous call. Static counters and last-shown strings persist between calls, so URLs,
 * notifications, log lines and analytics lines already printed are skipped, and web view and
 * banner lines appear only when their text changes. Print and PrintAnalytics keep separate
 * counters, so each can run on its own schedule. Screen builds the on-screen list from UI
 * components found through One, reading their members through Get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// Prints what a player would see: game state and level, live zombies, coins, the texts on screen,
    /// the open panels, pages and mails opened, notifications scheduled, the banner advert, and the new log lines.
    /// </summary>
    public static class View
    {
        /// <summary>
        /// Counts of entries already printed from each list; they persist across calls and start at
        /// zero, so the first call prints everything (the log still capped at five).
        /// </summary>
        static int logShown, urlsShown, notificationsShown;
        /// <summary>
        /// Last printed web view and banner descriptions; the banner starts as "hidden" so a hidden
        /// banner prints nothing on the first call.
        /// </summary>
        static string webViewShown, bannerShown = "hidden";

        public static void Print(TextWriter output)
        {
            var controller = One<GameController>();
            // Time to one decimal, e.g. "[12.3s paused]" when timeScale is zero.
            string line = $"[{Time.realtimeSinceStartup:0.0}s{(Time.timeScale == 0 ? " paused" : "")}]";
            if (controller == null)
            {
                line += " no game scene yet";
            }
            else
            {
                // CurrentLevel is shown one-based, so index 0 prints "level 1".
                line += $" {controller.CurrentState}, level {controller.CurrentLevel + 1}";
                Vector3 player = ((Player)Get(controller, "player")).transform.position;
                List<Enemy> alive = EngineHost.FindAll<Enemy>().Where(enemy => enemy.IsActiveAndAlive).ToList();
                // Nearest is the smallest straight-line distance from the player; it is left out
                // when no zombie is alive, since Min throws on an empty sequence.
                line += $" | zombies {alive.Count}" + (alive.Count > 0 ? $", nearest {alive.Min(enemy => (enemy.Position - player).magnitude):0.0}" : "");
            }
            var initialiser = One<Template.GameTemplateInitialiser>();
            if (initialiser != null && initialiser.StoreManager != null)
            {
                line += $" | coins {initialiser.StoreManager.Currency}";
            }
            output.WriteLine(line);
            if (controller != null)
            {
                List<string> shown = Screen(controller);
                if (shown.Count > 0)
                {
                    output.WriteLine("  screen: " + string.Join(" | ", shown));
                }
            }
            Panels.Print(output);

            // Clamped so that if the URL list shrank, later URLs still print from its new end.
            urlsShown = Math.Min(urlsShown, EngineHost.OpenedUrls.Count);
            foreach (string url in EngineHost.OpenedUrls.Skip(urlsShown))
            {
                output.WriteLine("  opened: " + url);
            }
            urlsShown = EngineHost.OpenedUrls.Count;
            string page = DallaVo.WebView.Url == null ? null : $"{DallaVo.WebView.Url} \"{DallaVo.WebView.Title}\" close: {DallaVo.WebView.CloseLabel}";
            // Printed only on a change to a non-null description; closing resets it to null
            // silently, so reopening the same page prints again.
            if (page != webViewShown && page != null)
            {
                output.WriteLine("  web view: " + page);
            }
            webViewShown = page;

            var notifications = One<DallaVo.LocalNotifications.LocalNotificationManager>();
            List<DallaVo.LocalNotifications.LocalNotification> scheduled = notifications?.Scheduled ?? new List<DallaVo.LocalNotifications.LocalNotification>();
            // Fewer scheduled than already shown means some were removed; the counter resets so
            // every remaining notification is printed again.
            if (scheduled.Count < notificationsShown)
            {
                output.WriteLine("  notifications cancelled");
                notificationsShown = 0;
            }
            foreach (var notification in scheduled.Skip(notificationsShown))
            {
                output.WriteLine($"  notification in {notification.Delay.TotalMinutes} minutes: \"{notification.Text}\"");
            }
            notificationsShown = scheduled.Count;

            var adverts = One<DallaVo.Utilities.Adverts.AdvertManager>();
            // Shown only when the manager exists, has a banner advert and it is not hidden; the
            // position is lowercased, e.g. "shown at the bottom".
            string banner = adverts != null && adverts.HasAdvert(DallaVo.Utilities.Adverts.AdType.Banner) && !adverts.BannerHidden
                ? $"shown at the {adverts.BannerPosition.ToString().ToLowerInvariant()}" : "hidden";
            if (banner != bannerShown)
            {
                output.WriteLine("  banner advert " + banner);
            }
            bannerShown = banner;

            List<string> log = EngineHost.Log;
            // Same clamp as for the URLs.
            logShown = Math.Min(logShown, log.Count);
            // More than five new lines prints a count of the skipped ones, then the last five: 12
            // new lines prints "(7 lines left out)" and five entries.
            if (log.Count - logShown > 5)
            {
                output.WriteLine($"  log: ({log.Count - logShown - 5} lines left out)");
                logShown = log.Count - 5;
            }
            foreach (string entry in log.Skip(logShown))
            {
                output.WriteLine("  log: " + entry);
            }
            logShown = log.Count;
        }

        static int firebaseShown, gameAnalyticsShown;

        /// <summary>Prints the lines the Firebase and GameAnalytics stand-ins recorded since the last call.</summary>
        public static void PrintAnalytics(TextWriter output)
        {
            firebaseShown = PrintNew(output, "firebase", Firebase.Analytics.FirebaseAnalytics.Log, firebaseShown);
            gameAnalyticsShown = PrintNew(output, "gameanalytics", GameAnalyticsSDK.GameAnalytics.Log, gameAnalyticsShown);
        }

        /// <summary>
        /// Prints the entries after position shown and returns the log length as the caller's next
        /// start; a log no longer than shown prints nothing.
        /// </summary>
        static int PrintNew(TextWriter output, string name, List<string> log, int shown)
        {
            foreach (string entry in log.Skip(shown))
            {
                output.WriteLine($"  {name}: {entry}");
            }
            return log.Count;
        }

        /// <summary>
        /// One string per visible element; each UI component is used without a null check, so all
        /// of them must exist in the loaded scene.
        /// </summary>
        static List<string> Screen(GameController controller)
        {
            var shown = new List<string>();
            var wave = One<WaveStartUi>();
            if (((Canvas)Get(wave, "canvas")).enabled)
            {
                shown.Add(Quote(wave, "text"));
            }
            var complete = One<LevelCompleteUi>();
            // A canvas group still fading counts as visible while its alpha is above zero.
            if (Alpha(Get(complete, "displayCanvasGroup")) > 0)
            {
                shown.Add($"level {Quote(complete, "levelText")} complete: kills {Quote(complete, "textEnemiesKilled")}, " +
                    $"headshots {Quote(complete, "textHeadshots")}, {Quote(complete, "textAccuracy")}");
            }
            var gameOver = One<GameOverScreen>();
            if (gameOver.gameObject.activeSelf)
            {
                shown.Add($"GAME OVER, level {Quote(gameOver, "levelText")}");
            }
            var intro = One<GameplayIntroUi>();
            if (Alpha(Get(intro, "displayCanvasGroup")) > 0)
            {
                // Shows the first Text under the intro, inactive children included.
                shown.Add($"\"{intro.GetComponentsInChildren<Text>(true)[0].text}\"");
            }
            var select = One<WeaponSelectUi>();
            if (((CanvasGroup)Get(select, "canvasGroup")).alpha > 0)
            {
                // Lists every gun type as its number and name.
                shown.Add("choose a weapon: " + string.Join(", ", Enum.GetValues(typeof(Gun.GunType)).Cast<Gun.GunType>().Select(type => $"{(int)type} {type}")));
            }

            Gun gun = ((Player)Get(controller, "player")).Gun;
            var clip = Get(One<GunClipUiController>(), "selectedGunClipUi") as GunClipUi;
            if (clip != null && ((CanvasGroup)Get(clip, "canvasGroup")).alpha > 0)
            {
                // One bar per bullet left and one dot per bullet used: capacity 6 with 2 used
                // gives "||||.. 4/6".
                int capacity = (int)Get(gun, "clipCapacity");
                int left = capacity - (int)Get(gun, "bulletsUsedInClip");
                bool reloading = Get(gun, "currentState").Equals(Gun.State.Reloading);
                shown.Add($"{clip.GunType} {new string('|', left)}{new string('.', capacity - left)} {left}/{capacity}" + (reloading ? " RELOADING" : ""));
            }
            if (controller.CurrentState == GameController.State.Playing)
            {
                float aim = ((Transform)Get(gun, "targettingObject")).eulerAngles.y;
                // Euler y runs from 0 to 360; values above 180 become negative, so 350 prints
                // "-10", and the format puts a plus sign on positive values.
                shown.Add($"aim {(aim > 180 ? aim - 360 : aim):+0;-0;0} degrees");
            }
            int popups = EngineHost.FindAll<HeadshotFeedbackUiElement>().Count();
            if (popups > 0)
            {
                // Two or more popups at once add a count, e.g. "HEADSHOT! x2".
                shown.Add("HEADSHOT!" + (popups > 1 ? " x" + popups : ""));
            }
            var flamethrower = One<StateHandlerGunFlamethrower>();
            // The streak shows only while the flamethrower is off.
            int streak = (int)Get(flamethrower, "currentHeadshotStreak");
            if (flamethrower.IsEnabled)
            {
                shown.Add("FLAMETHROWER");
            }
            else if (streak > 0)
            {
                shown.Add($"headshot streak {streak}/{Get(flamethrower, "chainedHeadshotsToActivate")}");
            }
            return shown;
        }

        static T One<T>() where T : Component
        {
            // First component EngineHost.FindAll returns, or null when there is none.
            return EngineHost.FindAll<T>(true).FirstOrDefault();
        }

        static string Quote(object owner, string textField)
        {
            // The text of the named Text member, wrapped in double quotes.
            return $"\"{((Text)Get(owner, textField)).text}\"";
        }

        static float Alpha(object displayCanvasGroup)
        {
            // The argument is itself an object holding a CanvasGroup; this returns that group's
            // alpha.
            return ((CanvasGroup)Get(displayCanvasGroup, "canvasGroup")).alpha;
        }
    }
}
