/*
 * Covers startup: a full launch from consent through the menu and weapon choice into a running
 * level, and the order in which the initialiser runs each stage on its managers. It also covers a
 * panel loaded and closed through the UI manager, and an action queued from a worker thread. The
 * lifecycle test records into one static list, through manager subclasses that write their runtime
 * type name and stage. A manager added during OnStartup goes through its stages after the others.
 */
using System.Collections.Generic;
using System.Threading;
using DallaVo;
using DallaVo.Execution;
using DallaVo.SceneManager;
using DallaVo.Ui;
using Template;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void LaunchGoesThroughConsentAndTheMainMenuIntoARunningLevel()
        {
            var game = new TestGame();
            // The first second of running opens the consent panel.
            game.Do("wait 1");
            Assert.NotNull(game.Panel("uiscene_gdpr"));

            game.Do("press acceptButton", "wait 1");
            Assert.Null(game.Panel("uiscene_gdpr"));
            Assert.NotNull(game.Panel("uiscene_main_menu"));
            // After the accept, the splash object still exists as a root but is inactive.
            Assert.Contains(EngineHost.RootObjects, root => root.name == "LogoSplash" && !root.activeSelf);

            game.Do("press startButton");
            Assert.Equal(GameController.State.SelectWeapon, game.Controller.CurrentState);

            // Weapon 1 is the SMG. Two seconds of running start the level with enemies spawned and
            // a clip capacity of 12 on the player's gun.
            game.Do("weapon 1", "wait 2");
            Assert.Equal(GameController.State.Playing, game.Controller.CurrentState);
            Assert.Equal(Gun.GunType.SMG, game.Find<WeaponSelector>().CurrentGunSelection);
            Assert.Equal(12, (int)Example.Build.Get(game.Find<Player>().Gun, "clipCapacity"));
            Assert.NotEmpty(EngineHost.FindAll<Enemy>());
        }

        /// <summary>
        /// All recorders write here, so the order of calls across managers can be checked in one
        /// list. It is cleared at the start of the test.
        /// </summary>
        static readonly List<string> calls = new List<string>();

        /// <summary>
        /// Each entry starts with the runtime subclass name, so the three empty subclasses can be
        /// told apart.
        /// </summary>
        class Recorder : Manager
        {
            void Add(string call) => calls.Add(GetType().Name + " " + call);
            protected override void OnRegister() => Add("register");
            protected override void OnInitialise() => Add("initialise");
            protected override void OnActivate(bool firstActivation) => Add("activate " + firstActivation);
            protected override void OnDeactivate() => Add("deactivate");
            protected override void OnShutdown() => Add("shutdown");
        }

        class Placed : Recorder { }
        class Acquired : Recorder { }
        class Late : Recorder { }

        class RecordingInitialiser : Initialiser
        {
            public Manager acquiredAgain, late;

            /// <summary>
            /// Placed is already on the boot object, so acquiring it returns that instance. The
            /// test checks this with Assert.Same and Assert.Single.
            /// </summary>
            protected override void AcquireManagers()
            {
                AcquireManager<Acquired>();
                acquiredAgain = AcquireManager<Placed>();
            }

            protected override void OnStartup()
            {
                calls.Add("startup");
                // This manager is acquired only after the stages have run on the others, and it is
                // then run through its stages at once.
                late = AcquireManager<Late>();
            }
        }

        [Fact]
        public void TheInitialiserRunsEachStageOnEveryManagerAndAcquiresMissingOnes()
        {
            EngineHost.Reset();
            calls.Clear();
            var boot = new GameObject("Boot");
            boot.SetActive(false);
            var initialiser = boot.AddComponent<RecordingInitialiser>();
            var placed = boot.AddComponent<Placed>();
            boot.SetActive(true);

            Assert.Same(placed, initialiser.acquiredAgain);
            Assert.Single(EngineHost.FindAll<Placed>());
            Assert.Same(initialiser.late, initialiser.GetManager<Late>());
            // Each stage runs on every manager before the next stage begins: register, then
            // initialise, then activate with true for the first activation. Startup follows, and
            // only then the late manager runs through its own three stages.
            Assert.Equal(new[]
            {
                "Placed register", "Acquired register", "Placed initialise", "Acquired initialise",
                "Placed activate True", "Acquired activate True", "startup",
                "Late register", "Late initialise", "Late activate True",
            }, calls);

            calls.Clear();
            Object.Destroy(boot);
            // Destroying the boot object deactivates every manager in reverse order, then shuts
            // them all down in the same reverse order.
            Assert.Equal(new[]
            {
                "Late deactivate", "Acquired deactivate", "Placed deactivate",
                "Late shutdown", "Acquired shutdown", "Placed shutdown",
            }, calls);
        }

        class OkData : UiDataStorage
        {
            public UiDataStorageNodeButton okButton = null;
        }

        class Settings : TemplateUiManager.IPanelData { }

        class OkPanel : TemplateUiManager.Panel<Settings>
        {
            public Settings settings;
            public int presses, closes;

            /// <summary>
            /// The constructor is private, so only the UI manager's loading code creates this
            /// panel.
            /// </summary>
            OkPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData) { }

            public override void Setup(bool recycled, TemplateGameManager gameManager, Settings data)
            {
                settings = data;
                // Setup keeps the panel data given to Load and counts presses on the ok button.
                GetPanelData<OkData>().okButton.pressedAction += () => presses++;
            }

            public override void OnClose(bool recycle) => closes++;
        }

        [Fact]
        public void APanelLoadsThroughTheUiManagerAndClosedTakesNoPresses()
        {
            var game = new TestGame();
            var uiManager = game.Manager<TemplateUiManager>();
            var settings = new Settings();
            OkPanel panel = null;
            bool finalised = false;

            // The loaded callback sets the panel before the final callback runs, so finalised is
            // true only if that order holds.
            uiManager.Load("uiscene_ok", game.Manager<GameManager>(), settings,
                new DefaultAsynchronousOperation<OkPanel>(loaded => panel = loaded), null, () => finalised = panel != null);
            game.Do("wait 0.1");
            Assert.Same(settings, panel.settings);
            Assert.True(finalised);
            Assert.Same(panel, game.Panel("uiscene_ok"));
            Assert.True(game.Do("press okButton"));
            Assert.Equal(1, panel.presses);

            // After the close, the panel is no longer found and its button refuses presses, so the
            // count stays at 1.
            uiManager.Close(panel);
            Assert.Equal(1, panel.closes);
            Assert.Null(game.Panel("uiscene_ok"));
            Assert.False(game.Do("press okButton"));
            Assert.Equal(1, panel.presses);
        }

        [Fact]
        public void AnActionQueuedFromAnotherThreadRunsOnTheMainThreadNextFrame()
        {
            var game = new TestGame();
            var execution = game.Manager<ExecutionManager>();
            int mainThread = Thread.CurrentThread.ManagedThreadId;
            var ran = new List<int>();

            // The worker thread only queues the action. Nothing runs before the next frame, even
            // after the thread has been joined.
            var thread = new Thread(() => execution.EnqueueExecution(() =>
            {
                ran.Add(Thread.CurrentThread.ManagedThreadId);
                execution.EnqueueExecution(() => ran.Add(-1));
            }));
            thread.Start();
            thread.Join();
            Assert.Empty(ran);

            // The first step runs the action on the main thread. The action queued from inside it
            // waits for the following step.
            EngineHost.Step();
            Assert.Equal(new[] { mainThread }, ran);
            EngineHost.Step();
            Assert.Equal(new[] { mainThread, -1 }, ran);
        }
    }
}
