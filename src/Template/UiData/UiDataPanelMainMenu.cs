/*
 * Holds every node of the main menu panel. These are the root canvas and logo, and selectors keyed
 * by the game manager's SettingsAvailability and MenuState and by the configuration's
 * BannerSetting. Toggle selectors, buttons and text nodes cover play, settings, rewards, name and
 * scores, and the store buttons have a group of their own.
 */
using DallaVo.Ui;

namespace Template
{
    public class UiDataPanelMainMenu : UiDataStorage
    {
        public UiDataStorageNodeCanvas rootCanvas;
        public UiDataStorageNodeImage logo;
        public UiDataStorageNodeSelectorNavigationBarBitmask navigationButtonMask;
        public UiDataStorageNodeSelectorBitmask<TemplateGameManager.SettingsAvailability> settingsAvailability;
        public UiDataStorageNodeSelector<TemplateGameManager.MenuState> stateSelector;
        public UiDataStorageNodeSelector<RuntimeConfiguration.BannerSetting> bannerSelector;
        public UiDataStorageNodeAnimate settingsMenuAnimate;

        /// <summary>
        /// Toggle selectors come first, then the buttons, then the number and text nodes.
        /// </summary>
        public UiDataStorageNodeSelectorToggle currencySelector;
        public UiDataStorageNodeSelectorToggle extraLifeSelector;
        public UiDataStorageNodeSelectorToggle hapticEnabledSelector;
        public UiDataStorageNodeSelectorToggle musicEnabledSelector;
        public UiDataStorageNodeSelectorToggle soundEnabledSelector;
        public UiDataStorageNodeSelectorToggle scoreSelector;
        public UiDataStorageNodeSelectorToggle settingsMenuSelector;
        public UiDataStorageNodeSelectorToggle startButtonSelector;
        public UiDataStorageNodeSelectorToggle streakSelector;

        /// <summary>
        /// The start, haptic, music, sound and settings menu parts each pair a button here with a
        /// toggle selector above.
        /// </summary>
        public UiDataStorageNodeButton startButton;
        public UiDataStorageNodeButton extraLifeButton;
        public UiDataStorageNodeButton gdprButton;
        public UiDataStorageNodeButton hapticButton;
        public UiDataStorageNodeButton leaderboardButton;
        public UiDataStorageNodeButton musicButton;
        public UiDataStorageNodeButton nameButton;
        public UiDataStorageNodeButton noAdsButton;
        public UiDataStorageNodeButton restoreButton;
        public UiDataStorageNodeButton rewardButton;
        public UiDataStorageNodeButton settingsButton;
        public UiDataStorageNodeButton settingsCloseButton;
        public UiDataStorageNodeButton soundButton;

        /// <summary>
        /// Number text nodes for the coin total, scores and reward amount; nameText is plain text.
        /// </summary>
        public UiDataStorageNodeNumberText currency;
        public UiDataStorageNodeNumberText highScore;
        public UiDataStorageNodeNumberText previousScore;
        public UiDataStorageNodeNumberText rewardAmountText;
        public UiDataStorageNodeText nameText;

        /// <summary>
        /// Store button groups follow, one each for Basic, Combined, Environment, Premium and
        /// Special. Every group has the same six node kinds in the same order: bounce, button,
        /// badge toggle, badge number, label text and label backing image.
        /// </summary>
        public UiDataStorageNodeBounce storeBasicBounce;
        public UiDataStorageNodeButton storeBasicButton;
        public UiDataStorageNodeSelectorToggle storeBasicButtonBadgeSelector;
        public UiDataStorageNodeNumberText storeBasicBadgeText;
        public UiDataStorageNodeText storeBasicText;
        public UiDataStorageNodeImage storeBasicTextBackingImage;

        public UiDataStorageNodeBounce storeCombinedBounce;
        public UiDataStorageNodeButton storeCombinedButton;
        public UiDataStorageNodeSelectorToggle storeCombinedButtonBadgeSelector;
        public UiDataStorageNodeNumberText storeCombinedBadgeText;
        public UiDataStorageNodeText storeCombinedText;
        public UiDataStorageNodeImage storeCombinedTextBackingImage;

        public UiDataStorageNodeBounce storeEnvironmentBounce;
        public UiDataStorageNodeButton storeEnvironmentButton;
        public UiDataStorageNodeSelectorToggle storeEnvironmentButtonBadgeSelector;
        public UiDataStorageNodeNumberText storeEnvironmentBadgeText;
        public UiDataStorageNodeText storeEnvironmentText;
        public UiDataStorageNodeImage storeEnvironmentTextBackingImage;

        public UiDataStorageNodeBounce storePremiumBounce;
        public UiDataStorageNodeButton storePremiumButton;
        public UiDataStorageNodeSelectorToggle storePremiumButtonBadgeSelector;
        public UiDataStorageNodeNumberText storePremiumBadgeText;
        public UiDataStorageNodeText storePremiumText;
        public UiDataStorageNodeImage storePremiumTextBackingImage;

        public UiDataStorageNodeBounce storeSpecialBounce;
        public UiDataStorageNodeButton storeSpecialButton;
        public UiDataStorageNodeSelectorToggle storeSpecialButtonBadgeSelector;
        public UiDataStorageNodeNumberText storeSpecialBadgeText;
        public UiDataStorageNodeText storeSpecialText;
        public UiDataStorageNodeImage storeSpecialTextBackingImage;
    }
}
