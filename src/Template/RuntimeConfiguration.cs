using System;
using UnityEngine;

namespace Template
{
    /// <summary>
    /// Per-game settings of the template, loaded from Resources/RuntimeConfiguration.
    /// </summary>
    public class RuntimeConfiguration : ScriptableObject
    {
        /// <summary>
        /// Members other than Default and Disabled are banner positions, parsed by name.
        /// </summary>
        public enum BannerSetting
        {
            Default,
            Disabled,
            Bottom,
            Top,
        }

        [Serializable]
        public class GameSettings
        {
            public bool allowBonus;
            public bool autoStartGame;
            public bool autoRestartGame;
            public bool disableReview;
            public bool disableNotifications;
            public bool disableScoreDisplay;
            public bool showSettings;
            public bool enableSound;
            public bool enableMusic;
            public bool showPlayerName;
            public bool neverDisplayLogo;
            public bool disableLogoAfterPlay;
        }

        /// <summary>
        /// Name of the scene the initialiser loads for the game.
        /// </summary>
        public string gameScene;
        public string googleLeaderboardId;
        public BannerSetting launchBannerSetting;
        public BannerSetting menuBannerSetting;
        public BannerSetting gameBannerSetting;
        public BannerSetting continueBannerSetting;
        public GameSettings gameSettings;
    }
}
