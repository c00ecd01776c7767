using System;
using System.IO;
using System.Linq;
using DallaVo;
using Example;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The game started as the host starts it, on its own data folder, and driven by the host's commands.
    /// </summary>
    public sealed class TestGame
    {
        public readonly string DataFolder;
        public readonly StringWriter Output = new StringWriter();

        public TestGame(string dataFolder = null)
        {
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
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
                Program.Command(command, Output);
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

        /// <summary>Accepts consent on a first launch, presses Start and picks the weapon: a level is running.</summary>
        public void StartLevel(int weapon = 0)
        {
            Do("wait 1");
            if (Panel("uiscene_gdpr") != null)
            {
                Do("press acceptButton", "wait 1");
            }
            Do("press startButton", "weapon " + weapon, "wait 1");
        }

        /// <summary>The open panel of that ui scene, or null.</summary>
        public DallaVo.Ui.UiManager.Panel Panel(string sceneName)
        {
            return Manager<Template.TemplateUiManager>().OpenPanels.FirstOrDefault(panel => panel.SceneName == sceneName);
        }
    }
}
