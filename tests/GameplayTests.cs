/*
 * Plays real levels by stepping engine frames and timing taps to the moment the gun's sweeping aim
 * line meets a chosen collider. Private fields are read by name through Build.Get. Alive sorts the
 * live enemies by z, so index 0 is the one with the smallest z. The tests cover firing and
 * reloading, weapon patterns, kills and detached heads, misses and accuracy, the flamethrower
 * streak, Fatty explosions, wave completion and level progress, game over, and spawning. Levels
 * other than the first are chosen by writing "CurrentLevel" to PlayerPrefs before StartLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using State = GameController.State;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The gameplay jobs in the host's scene, driven by frames and by taps timed to the sweeping aim line.
    /// </summary>
    public class GameplayTests
    {
        const BodyPart.BodyPartId Head = BodyPart.BodyPartId.Head;

        /// <summary>
        /// The cast throws if the named field holds a value of another type.
        /// </summary>
        static T Get<T>(object owner, string field) => (T)Build.Get(owner, field);
        static Gun TheGun(TestGame game) => Get<Player>(game.Controller, "player").Gun;
        static EnemyControl Enemies(TestGame game) => Get<EnemyControl>(game.Controller, "enemyControl");
        static LevelStatistics Stats(TestGame game) => game.Controller.LevelStatistics;
        /// <summary>
        /// IsActiveAndAlive excludes pooled or dead enemies.
        /// </summary>
        static Enemy[] Alive() => EngineHost.FindAll<Enemy>().Where(enemy => enemy.IsActiveAndAlive).OrderBy(enemy => enemy.Position.z).ToArray();
        /// <summary>
        /// Passing true includes inactive children, so hidden parts are still found; First throws
        /// if the enemy has no part with that id.
        /// </summary>
        static BodyPart Part(Enemy enemy, BodyPart.BodyPartId id) => enemy.GetComponentsInChildren<BodyPart>(true).First(part => part.ThisBodyPartId == id);
        static bool Playing(AudioSourceController audio) => audio.GetComponent<AudioSource>().isPlaying;

        /// <summary>Runs frames until what the aim line meets first passes the test, then taps.</summary>
        static void TapWhenAimed(TestGame game, Func<Collider, bool> test)
        {
            // The gun's private targetting transform gives the origin and direction of the
            // sweeping aim line.
            Transform aim = Get<Transform>(TheGun(game), "targettingObject");
            // The engine steps in the loop increment, after each failed check, so the first check
            // sees the current frame; giving up after 300 frames stops a test that never lines up
            // from hanging.
            for (int frame = 0; frame < 300; frame++, EngineHost.Step())
            {
                // Only the Enemy and Landscape layers within 100 units are cast against, so the
                // collider tested is the first of those the line meets, not anything behind it.
                if (Physics.Raycast(new Ray(aim.position, aim.forward), out RaycastHit hit, 100, Build.Mask(GameEnums.Layer.Enemy, GameEnums.Layer.Landscape)) && test(hit.collider))
                {
                    game.Do("tap");
                    return;
                }
            }
            Assert.Fail("never aimed");
        }

        /// <summary>
        /// Matches by body part instance, so another enemy's head in the way does not count.
        /// </summary>
        static void TapOnHead(TestGame game, Enemy enemy) => TapWhenAimed(game, collider => collider.GetComponent<BodyPart>() == Part(enemy, Head));

        [Fact]
        public void ATapFiresOneBulletAndTheEmptiedClipReloads()
        {
            var game = new TestGame().ToTheMenu();
            // The start tap happens before the listener is attached, so any shot it fires is not
            // counted.
            game.Do("press startButton", "tap");
            Gun gun = TheGun(game);
            var fired = new List<Bullet>();
            gun.OnFireBullet += fired.Add;
            // The mouse button is held down through a weapon switch and half a second, and no
            // bullet fires, so holding alone does not shoot.
            EngineHost.MouseButtonDown(0);
            game.Do("weapon 0", "wait 0.5");
            Assert.Empty(fired);

            // Two taps in the same moment fire one bullet; the second yields none, and the
            // empty-shot sound is playing.
            game.Do("tap", "tap");
            Assert.Single(fired);
            Assert.Equal(1, Get<int>(gun, "bulletsUsedInClip"));
            Assert.True(Playing(Get<AudioSourceController>(gun, "audioControllerShootEmpty")));

            // Five more shots 0.3 s apart bring the total to 6, which leaves the gun reloading; a
            // tap during reload fires nothing.
            for (int shot = 0; shot < 5; shot++)
            {
                game.Do("wait 0.3", "tap");
            }
            Assert.Equal(6, fired.Count);
            Assert.Equal(Gun.State.Reloading, Get<Gun.State>(gun, "currentState"));
            game.Do("wait 0.3", "tap");
            Assert.Equal(6, fired.Count);

            // One more second completes the reload: the clip count returns to 0 and the reloaded
            // sound plays.
            game.Do("wait 1");
            Assert.Equal(Gun.State.Loaded, Get<Gun.State>(gun, "currentState"));
            Assert.Equal(0, Get<int>(gun, "bulletsUsedInClip"));
            Assert.True(Playing(Get<AudioSourceController>(gun, "audioControllerReloaded")));
        }

        [Fact]
        public void TheSmgFiresTwoExtraBulletsApartAndTheShotgunFourSpreadOnes()
        {
            // Weapon indices 1 and 3 are the SMG and the shotgun, as the test name and the
            // expected patterns show.
            foreach (int weapon in new[] { 1, 3 })
            {
                var game = new TestGame();
                game.StartLevel(weapon);
                var fired = new List<(float time, Vector3 heading)>();
                TheGun(game).OnFireBullet += bullet => fired.Add((Time.time, Get<Vector3>(bullet, "heading")));
                game.Do("tap", "wait 0.5");
                double Yaw(Vector3 heading) => Math.Atan2(heading.x, heading.z) * 180 / Math.PI;
                // Each shot becomes (tenths of a second after the first shot, whole degrees of yaw
                // relative to the first heading), both rounded; for example, an SMG bullet 0.1 s
                // later turned one degree left gives (1, -1).
                var shots = fired.Select(shot => ((int)Math.Round((shot.time - fired[0].time) * 10), (int)Math.Round(Yaw(shot.heading) - Yaw(fired[0].heading))));
                // The SMG fires three bullets 0.1 s apart, alternating left and right, while the
                // shotgun fires five at once at -6, -3, 3 and 6 degrees around the first.
                Assert.Equal(weapon == 1 ? new[] { (0, 0), (1, -1), (2, 1) } : new[] { (0, 0), (0, -6), (0, -3), (0, 3), (0, 6) }, shots);
            }
        }

        [Fact]
        public void ABulletKillsAZombieWhoseHeadFliesOffLandsAndSinks()
        {
            var game = new TestGame();
            game.StartLevel();
            Enemy zombie = Alive()[0];
            TapOnHead(game, zombie);
            // 0.3 s gives the bullet time to reach the nearest zombie.
            game.Do("wait 0.3");

            Assert.Equal(Enemy.State.Dead, zombie.CurrentState);
            Assert.Equal(1, Enemies(game).CurrentWaveEnemiesKilled);
            Assert.Equal(1, Stats(game).EnemiesKilled);
            // Single also asserts there is exactly one headshot popup, and its position lies
            // inside the screen, so it was placed in screen space.
            Vector3 popup = EngineHost.FindAll<HeadshotFeedbackUiElement>().Single().transform.position;
            Assert.InRange(popup.x, 0, Screen.width);
            Assert.InRange(popup.y, 0, Screen.height);

            DetachableBodyPart head = Get<DetachableBodyPart>(Part(zombie, Head), "linkedDetachableBodyPart");
            // After a second the detached head has landed, with its rigidbody made kinematic, more
            // than one unit beyond the zombie along z; three seconds later it has been
            // deactivated.
            game.Do("wait 1");
            Assert.True(head.GetComponent<Rigidbody>().isKinematic);
            Assert.True(head.transform.position.z > zombie.Position.z + 1);
            game.Do("wait 3");
            Assert.False(head.gameObject.activeSelf);
        }

        [Fact]
        public void AMissEndsOnTheBulletEndCatcherAndBreaksTheHeadshotStreak()
        {
            var game = new TestGame();
            game.StartLevel();
            TapOnHead(game, Alive()[0]);
            game.Do("wait 0.3");
            // One headshot starts a chain of 1.
            Assert.Equal(1, Stats(game).CurrentHeadshotChain);

            Bullet bullet = null;
            TheGun(game).OnFireBullet += fired => bullet = fired;
            // The catcher is found by collider name, so the aim is taken when the line meets it
            // and not an enemy.
            TapWhenAimed(game, collider => collider.name == "BulletEndCatcher");
            game.Do("wait 1.2");
            Assert.Equal(Bullet.State.Hit, Get<Bullet.State>(bullet, "currentState"));
            // The bullet stops at z between 60 and 61, where the catcher is hit.
            Assert.InRange(bullet.transform.position.z, 60, 61);
            Assert.Equal(0, Stats(game).CurrentHeadshotChain);
            // One hit out of two shots gives an Accuracy of 50, so accuracy is a percentage and
            // the miss breaks the chain.
            Assert.Equal(50, Stats(game).Accuracy);
        }

        [Fact]
        public void ThreeHeadshotsStartTheFlamethrowerWhoseFireMakesZombiesPop()
        {
            var game = new TestGame();
            game.StartLevel();
            var flamethrower = game.Find<StateHandlerGunFlamethrower>();
            // Three headshots, each with waits on both sides, build the chain that starts the
            // flamethrower; while it runs the gun blocks shots and the camera uses the Flame
            // transition.
            for (int shot = 0; shot < 3; shot++)
            {
                game.Do("wait 0.3");
                TapOnHead(game, Alive()[0]);
                game.Do("wait 0.3");
            }
            Assert.True(flamethrower.IsEnabled);
            Assert.True(Get<bool>(TheGun(game), "blockShots"));
            Assert.Equal(GameCamera.CameraTransition.Flame, game.Find<GameCamera>().CurrentTransitionInfo.cameraTransition);

            game.Do("wait 1");
            // After a second at least one enemy is burning; 3.5 s later it has died with the Pop
            // animation and the kill count has risen.
            Enemy burning = Alive().First(enemy => enemy.CurrentState == Enemy.State.OnFire);
            int kills = Enemies(game).CurrentWaveEnemiesKilled;
            game.Do("wait 3.5");
            Assert.Equal(Enemy.State.Dead, burning.CurrentState);
            Assert.Equal("Pop", Get<Animator>(burning, "cachedAnimator").LastState);
            Assert.True(Enemies(game).CurrentWaveEnemiesKilled > kills);
            game.Do("wait 1");

            // One more second ends the flamethrower: shots are allowed again and the camera is
            // back on Default.
            Assert.False(flamethrower.IsEnabled);
            Assert.False(Get<bool>(TheGun(game), "blockShots"));
            Assert.Equal(GameCamera.CameraTransition.Default, game.Find<GameCamera>().CurrentTransitionInfo.cameraTransition);

            // Started again while its sound still fades, the flamethrower is heard at full volume.
            flamethrower.EnterState();
            game.Do("wait 0.1");
            flamethrower.EndState();
            game.Do("wait 0.1");
            flamethrower.EnterState();
            game.Do("wait 1");
            Assert.Equal(1f, Get<AudioSourceController>(flamethrower, "audioSourceController").GetComponent<AudioSource>().volume);
        }

        [Fact]
        public void AFattysDeathExplodesItsNeighbour()
        {
            var game = new TestGame();
            // Stored before StartLevel, level 2 gives a wave that contains Fatty enemies.
            PlayerPrefs.SetInt("CurrentLevel", 2);
            game.StartLevel();
            Enemy fatty = Alive().First(enemy => enemy.Type == Enemy.EnemyType.Fatty);
            Enemy neighbour = Alive().First(enemy => enemy.Type == Enemy.EnemyType.Regular);
            // The two are placed about 1.8 units apart (1.5 in x, 1 in z), close enough for the
            // Fatty's death to reach the neighbour.
            fatty.transform.position = new Vector3(0, 0, 7);
            neighbour.transform.position = new Vector3(1.5f, 0, 8);

            TapOnHead(game, fatty);
            game.Do("wait 0.5");
            Assert.Equal(Enemy.State.Dead, fatty.CurrentState);
            Assert.Equal(Enemy.State.Dead, neighbour.CurrentState);
            Assert.Equal("Pop", Get<Animator>(neighbour, "cachedAnimator").LastState);
            // Both deaths count toward the wave, one from the bullet and one from the explosion.
            Assert.Equal(2, Enemies(game).CurrentWaveEnemiesKilled);
        }

        [Fact]
        public void TheLastKillShowsTheSummaryAndTheNextLevelStartsWithMoreZombies()
        {
            var game = new TestGame();
            game.StartLevel();
            Assert.Equal(10, Enemies(game).CurrentWaveKillTarget);
            // The aim test also accepts any collider once the state has left Playing, so
            // TapWhenAimed does not fail after the last zombie is gone.
            while (game.Controller.CurrentState == State.Playing)
            {
                game.Do("wait 0.3");
                TapWhenAimed(game, collider => collider.GetComponent<BodyPart>()?.ThisBodyPartId == Head || game.Controller.CurrentState != State.Playing);
            }
            game.Do("wait 0.6");
            Assert.Equal(State.CompleteWave, game.Controller.CurrentState);
            var summary = game.Find<LevelCompleteUi>();
            // The summary reads its private text fields: level "1" and 10 enemies killed, matching
            // the kill target.
            Assert.Equal("1", Get<Text>(summary, "levelText").text);
            Assert.Equal("10", Get<Text>(summary, "textEnemiesKilled").text);

            // A tap dismisses the summary into the delay state; 2.5 s later the next level is
            // playing with a target of 20 instead of 10.
            game.Do("tap", "wait 0.5");
            Assert.Equal(State.DelayBeforeNextLevel, game.Controller.CurrentState);
            game.Do("wait 2.5");
            Assert.Equal(State.Playing, game.Controller.CurrentState);
            Assert.Equal(1, game.Controller.CurrentLevel);
            Assert.Equal(20, Enemies(game).CurrentWaveKillTarget);

            // Quit, then Restart, resumes at the reached level, so the progress was saved.
            EngineHost.Quit();
            game.Restart();
            game.StartLevel();
            Assert.Equal(1, game.Controller.CurrentLevel);
        }

        [Fact]
        public void AZombieAtTheKillZoneEndsInGameOverAndStopsTheGame()
        {
            var game = new TestGame();
            game.StartLevel();
            // Nine seconds without shooting lets a zombie reach the kill zone.
            game.Do("wait 9");
            Assert.Equal(State.GameOver, game.Controller.CurrentState);
            Assert.Equal("1", Get<Text>(game.Find<GameOverScreen>(), "levelText").text);
            var manager = game.Find<GameManager>();
            // GameState is read by property name through the harness; "Stopped" shows the game
            // manager was halted.
            Assert.Equal("Stopped", game.GameManagerProperty<object>("GameState").ToString());
            Assert.Equal(1, manager.Score);
            // The continue offer appears, and declining it returns to the main menu.
            Assert.NotNull(game.Panel("uiscene_continue"));

            game.Do("press noThanksButton", "wait 1");
            Assert.NotNull(game.Panel("uiscene_main_menu"));
        }

        [Fact]
        public void SpawningFillsRowsOnTheRoadReleasesMiniWavesAtThresholdsAndClampsTheTarget()
        {
            var game = new TestGame();
            game.StartLevel();
            // Enemies below z 20 are the road rows: six of them, each within 3 units of the centre
            // in x, out of 8 alive.
            Enemy[] rows = Alive().Where(enemy => enemy.Position.z < 20).ToArray();
            Assert.Equal(6, rows.Length);
            Assert.All(rows, enemy => Assert.InRange(enemy.Position.x, -3, 3));
            Assert.Equal(8, Alive().Length);

            // Four kills made by calling Hit on heads directly, not with bullets, leave 4 enemies
            // alive.
            for (int kill = 0; kill < 4; kill++)
            {
                Part(Alive()[0], Head).Hit(Vector3.forward, 1);
            }
            Enemy[] before = Alive();
            Assert.Equal(4, before.Length);
            // The fifth kill crosses a threshold that releases two new enemies, each within 3
            // units in x and 5 in z of some SpawnArea.
            Part(before[0], Head).Hit(Vector3.forward, 1);
            Enemy[] released = Alive().Except(before).ToArray();
            Assert.Equal(2, released.Length);
            Assert.All(released, enemy => Assert.Contains(EngineHost.FindAll<SpawnArea>(), area => Math.Abs(enemy.Position.x - area.transform.position.x) < 3
                && Math.Abs(enemy.Position.z - area.transform.position.z) < 5));

            game = new TestGame();
            // At level 9 the kill target stays within 31 to 48 and the live count within 30 to 36,
            // the clamped range.
            PlayerPrefs.SetInt("CurrentLevel", 9);
            game.StartLevel();
            Assert.InRange(Enemies(game).CurrentWaveKillTarget, 31, 48);
            Assert.InRange(Alive().Length, 30, 36);
        }
    }
}
