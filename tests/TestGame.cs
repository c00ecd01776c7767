using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DallaVo;
using Example;
using Template;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The game started as the host starts it, on its own data folder, and driven by the host's commands.
    /// </summary>
    public sealed class TestGame
    {
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public TestGame()
        {
            Directory.CreateDirectory(DataFolder);
            Restart();
        }

        /// <summary>A new launch on the same data folder: a new process, so haptics start on again.</summary>
        public void Restart()
        {
            EngineHost.Reset();
            HapticFeedback.enabled = true;
            UnityEngine.Random.InitState(1);
            Program.Boot(DataFolder);
            EngineHost.Run(1f);
        }

        /// <summary>Runs host commands such as "press startButton" or "wait 2"; true when every one was taken.</summary>
        public bool Do(params string[] commands)
        {
            bool taken = true;
            foreach (string command in commands)
            {
                int before = EngineHost.FrameCount;
                Program.Command(command, TextWriter.Null);
                taken &= EngineHost.FrameCount != before;
            }
            return taken;
        }

        public T Find<T>() where T : Component
        {
            return EngineHost.FindAll<T>(true).FirstOrDefault();
        }

        public T Manager<T>() where T : Manager
        {
            return Find<Initialiser>().GetManager<T>();
        }

        public GameController Controller
        {
            get { return Find<GameController>(); }
        }

        /// <summary>Waits for the launch and accepts consent if it is asked (a first launch): the main menu is open.</summary>
        public TestGame ToTheMenu()
        {
            Do("wait 1");
            if (Panel("uiscene_gdpr") != null)
            {
                Do("press acceptButton", "wait 1");
            }
            return this;
        }

        /// <summary>
        /// From the menu to the store and back: the menu is set up again, and shows its reward button when a
        /// rewarded advert is loaded.
        /// </summary>
        public void ThroughTheStore()
        {
            Do("press storeBasicButton", "wait 1", "press backButton", "wait 1");
        }

        /// <summary>Accepts consent on a first launch, presses Start and picks the weapon: a level is running.</summary>
        public void StartLevel(int weapon = 0)
        {
            ToTheMenu();
            Do("press startButton", "weapon " + weapon, "wait 1");
        }

        /// <summary>A live zombie reaches the kill zone; the game runs until the game over is handled.</summary>
        public void LoseLevel()
        {
            Enemy enemy = EngineHost.FindAll<Enemy>().First(zombie => zombie.IsActiveAndAlive);
            typeof(Enemy).GetMethod("EnterState", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(enemy, new object[] { Enemy.State.ReachedTarget });
            Do("wait 1.5");
        }

        /// <summary>A protected property of the game manager (its template's state).</summary>
        public T GameManagerProperty<T>(string name)
        {
            return (T)typeof(GameManager).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Find<GameManager>());
        }

        public UiDataPanelMainMenu Menu
        {
            get { return (UiDataPanelMainMenu)Panel("uiscene_main_menu").Data; }
        }

        /// <summary>The open panel of that ui scene, or null.</summary>
        public DallaVo.Ui.UiManager.Panel Panel(string sceneName)
        {
            return Manager<Template.TemplateUiManager>().OpenPanels.FirstOrDefault(panel => panel.SceneName == sceneName);
        }
    }
}
