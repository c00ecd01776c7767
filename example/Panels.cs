using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DallaVo.Ui;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The template's open panels (menus, settings, store, continue, consent...) seen through the ui
    /// manager: their nodes printed by field name, buttons pressed and fields typed into as a tap would.
    /// </summary>
    public static class Panels
    {
        public static void Print(TextWriter output)
        {
            foreach (UiManager.Panel panel in Shown())
            {
                var texts = new List<string>();
                var buttons = new List<string>();
                foreach (KeyValuePair<string, UiDataStorageNode> node in Nodes(panel))
                {
                    string value = node.Value?.ToString() ?? "";
                    if (node.Value is UiDataStorageNodeButton)
                    {
                        if (!OnScreen(panel, node.Key))
                        {
                            continue;
                        }
                        buttons.Add(node.Key + (value == "enabled" ? "" : $"({value})"));
                    }
                    else if (value.Length > 0 && value != "shown" && value != "None")
                    {
                        texts.Add($"{node.Key}={value}");
                    }
                }
                Wrap(output, $"  panel {panel.SceneName}:", texts);
                Wrap(output, "    buttons:", buttons);
            }
        }

        /// <summary>Writes the items after the title, starting a new indented line past 120 characters.</summary>
        static void Wrap(TextWriter output, string title, List<string> items)
        {
            string line = title;
            foreach (string item in items)
            {
                if (line.Length + item.Length > 120 && line != title)
                {
                    output.WriteLine(line);
                    line = "     ";
                }
                line += " " + item;
            }
            output.WriteLine(line);
        }

        /// <summary>Presses a button or switch of a shown panel; false (and a message) when none has it.</summary>
        public static bool Press(string node)
        {
            return Use<UiDataStorageNodeButton>("a button", node, () => Manager().Press(node));
        }

        /// <summary>
        /// Presses the button of that field name in cell n (from 0, in printed order) of a shown panel's lists,
        /// e.g. a store product; false (and a message) when there is none.
        /// </summary>
        public static bool Press(string node, int cell)
        {
            foreach (UiManager.Panel panel in Shown())
            {
                UiDataStorageNode template = Nodes(panel).FirstOrDefault(pair => pair.Key == node).Value;
                UiDataStorageNodeCell found = Nodes(panel).SelectMany(pair => Cells(pair.Value)).ElementAtOrDefault(cell);
                if (template != null && found != null && found.Nodes.TryGetValue(template, out var button) && button is UiDataStorageNodeButton)
                {
                    if (Manager().InputBlocked || !((UiDataStorageNodeButton)button).Press())
                    {
                        Console.WriteLine($"'{node}' {cell} did not respond (disabled or input blocked)");
                        return false;
                    }
                    return true;
                }
            }
            Console.WriteLine($"no open panel has a button '{node}' in cell {cell}");
            return false;
        }

        static IEnumerable<UiDataStorageNodeCell> Cells(UiDataStorageNode node)
        {
            return node is UiDataStorageNodeCell cell ? new[] { cell }
                : node is UiDataStorageNodeList list ? list.Elements.SelectMany(Cells) : new UiDataStorageNodeCell[0];
        }

        /// <summary>
        /// Types text into an input field of a shown panel, else into the device keyboard a pressed node
        /// opened; false (and a message) when there is neither.
        /// </summary>
        public static bool Type(string node, string text)
        {
            if (Has<UiDataStorageNodeInputField>(node))
            {
                return Use<UiDataStorageNodeInputField>("an input field", node, () => Manager().TypeText(node, text));
            }
            var keyboard = EngineHost.FindAll<DallaVo.Utilities.KeyboardManager>(true).FirstOrDefault();
            if (keyboard != null && keyboard.Type(text))
            {
                return true;
            }
            Console.WriteLine($"no open panel has an input field '{node}' and no keyboard is open");
            return false;
        }

        /// <summary>A node of a shown panel that is on screen; a press or text goes to the one the ui manager finds.</summary>
        static bool Has<TNode>(string node) where TNode : UiDataStorageNode
        {
            TNode found = Manager()?.FindNode<TNode>(node);
            return found != null && Shown().Any(panel => Nodes(panel).Any(pair => pair.Value == found && OnScreen(panel, pair.Key)));
        }

        /// <summary>
        /// Whether a node is on screen with its panel: the main menu shows some of its buttons only under a
        /// selector that is On, or while their bit is set in its navigation mask.
        /// </summary>
        static bool OnScreen(UiManager.Panel panel, string node)
        {
            var menu = panel.Data as Template.UiDataPanelMainMenu;
            if (menu == null)
            {
                return true;
            }
            switch (node)
            {
                case "soundButton": case "musicButton": case "hapticButton": case "nameButton": case "gdprButton": case "settingsCloseButton":
                    return menu.settingsMenuSelector.CurrentBooleanState;
                case "extraLifeButton":
                    return menu.extraLifeSelector.CurrentBooleanState;
                case "startButton":
                    return menu.startButtonSelector.CurrentBooleanState;
                case "noAdsButton":
                    // Gated by its own pressEnabled; nothing sets the NoAds bit.
                    return true;
                case "leaderboardButton":
                    return menu.navigationButtonMask.IsSet(UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.Leaderboards);
                default:
                    // settingsButton, rewardButton and the store buttons: the bit of the same name.
                    return !Enum.TryParse(node.Replace("Button", ""), true, out UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId bit)
                        || menu.navigationButtonMask.IsSet(bit);
            }
        }

        static bool Use<TNode>(string kind, string node, Func<bool> use) where TNode : UiDataStorageNode
        {
            if (!Has<TNode>(node))
            {
                Console.WriteLine($"no open panel has {kind} '{node}'");
                return false;
            }
            if (!use())
            {
                Console.WriteLine($"'{node}' did not respond (disabled or input blocked)");
                return false;
            }
            return true;
        }

        static Template.TemplateUiManager Manager()
        {
            return EngineHost.FindAll<Template.TemplateUiManager>(true).FirstOrDefault();
        }

        /// <summary>The open panels that are shown, newest first.</summary>
        static IEnumerable<UiManager.Panel> Shown()
        {
            var manager = Manager();
            return manager == null ? new UiManager.Panel[0] : manager.OpenPanels.Where(panel => panel.Visible).Reverse().ToList();
        }

        static IEnumerable<KeyValuePair<string, UiDataStorageNode>> Nodes(UiManager.Panel panel)
        {
            return panel.Data == null ? new KeyValuePair<string, UiDataStorageNode>[0] : panel.Data.Nodes;
        }
    }
}
