using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Does Unity's part: configures the engine stand-in, registers the scene and prefabs, creates the boot
    /// object, then runs frames and reads one command a line from standard input, printing what a player
    /// would see after each.
    /// </summary>
    public static class Program
    {
        const string Help = "commands: wait <seconds> | tap | key <name> | press <node> [<cell>] | type <node> <text> | weapon <n> | pause | resume | show | log | quit";

        public static void Main()
        {
            // PlayerPrefs are kept in the folder named by the GAME_DATA environment variable, else in
            // "data" under the current directory, so progress survives a restart.
            string dataFolder = Environment.GetEnvironmentVariable("GAME_DATA");
            if (string.IsNullOrEmpty(dataFolder))
            {
                dataFolder = Path.Combine(Directory.GetCurrentDirectory(), "data");
            }
            Directory.CreateDirectory(dataFolder);
            Boot(dataFolder);
            EngineHost.Run(1f);
            View.Print(Console.Out);

            string line;
            while ((line = Console.ReadLine()) != null && Command(line.Trim(), Console.Out))
            {
                View.Print(Console.Out);
            }
            EngineHost.Quit();
        }

        /// <summary>
        /// Configures the engine (1080x1920, layers = GameEnums.Layer), registers the prefabs and the game
        /// scene, and creates the boot object whose initialiser starts everything. Tests call it after
        /// EngineHost.Reset.
        /// </summary>
        public static GameObject Boot(string dataFolder)
        {
            EngineHost.Configure(1080, 1920, dataFolder, Enum.GetNames(typeof(GameEnums.Layer)));
            PrefabBuilder.Register();
            SceneBuilder.Register();
            GameObject boot = Build.Root("Boot");
            boot.AddComponent<Template.GameTemplateInitialiser>();
            boot.AddComponent<Game.GameManager>();
            boot.SetActive(true);
            return boot;
        }

        /// <summary>Runs one command; false on quit. A frame is stepped only when the command did something.</summary>
        public static bool Command(string line, TextWriter output)
        {
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string argument = words.Length > 1 ? words[1] : "";
            bool step = true;
            switch (words.Length > 0 ? words[0] : "show")
            {
                case "wait":
                    if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    {
                        output.WriteLine("wait needs a number of seconds");
                        return true;
                    }
                    EngineHost.Run(seconds);
                    return true;
                case "tap":
                    EngineHost.MouseButtonDown(0);
                    break;
                case "key":
                    EngineHost.KeyDown(argument);
                    break;
                case "press":
                    step = words.Length > 2 && int.TryParse(words[2], out int cell) ? Panels.Press(argument, cell) : Panels.Press(argument);
                    break;
                case "type":
                    step = Panels.Type(argument, words.Length > 2 ? words[2] : "");
                    break;
                case "weapon":
                    step = Weapon(argument, output);
                    break;
                case "pause":
                case "resume":
                    EngineHost.ApplicationPause(words[0] == "pause");
                    return true;
                case "show":
                    return true;
                case "log":
                    View.PrintAnalytics(output);
                    return true;
                case "quit":
                    return false;
                default:
                    output.WriteLine(Help);
                    return true;
            }
            if (step)
            {
                EngineHost.Step();
            }
            return true;
        }

        /// <summary>Presses button n (0 Pistol, 1 SMG, 2 Rifle, 3 Shotgun; a name works too) of the weapon select panel, if it is shown.</summary>
        static bool Weapon(string argument, TextWriter output)
        {
            WeaponSelectUi panel = EngineHost.FindAll<WeaponSelectUi>().FirstOrDefault();
            int n = Enum.TryParse(argument, true, out Gun.GunType named) ? (int)named : -1;
            if (panel == null || !((CanvasGroup)Build.Get(panel, "canvasGroup")).interactable)
            {
                output.WriteLine("the weapon select panel is not shown");
                return false;
            }
            if (n < 0 || n >= Enum.GetValues(typeof(Gun.GunType)).Length)
            {
                output.WriteLine("no weapon button " + argument);
                return false;
            }
            panel.WeaponSelected(n);
            return true;
        }
    }
}
