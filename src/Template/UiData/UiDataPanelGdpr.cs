/*
 * Holds the nodes of the privacy consent panel. These are a selector over
 * BaseTemplateGameManager.GdprMode, accept, reject and navigation buttons, and link buttons. It
 * also has switches for age, ads and analytics, name and email inputs, and the title strings.
 */
using DallaVo.Ui;

namespace Template
{
    public class UiDataPanelGdpr : UiDataStorage
    {
        public UiDataStorageNodeSelector<BaseTemplateGameManager.GdprMode> modeSelector;
        public UiDataStorageNodeSelector deviceSelector;
        public UiDataStorageNodeSelectorToggle limitedSelector;
        public UiDataStorageNodeAnimate fadeAnimate;
        public UiDataStorageNodeButton acceptButton;
        public UiDataStorageNodeButton rejectButton;
        public UiDataStorageNodeButton settingsButton;
        public UiDataStorageNodeButton informationButton;
        public UiDataStorageNodeButton closeButton;
        public UiDataStorageNodeButton backButton;
        public UiDataStorageNodeButton sendButton;
        public UiDataStorageNodeButton forgetButton;
        public UiDataStorageNodeButton accessButton;
        /// <summary>
        /// Each link button is created with its target address first and then the label it shows.
        /// </summary>
        public UiDataStorageNodeUrlButton policyButton = new UiDataStorageNodeUrlButton("https://privacy.example/policy", "Privacy Policy");
        public UiDataStorageNodeUrlButton partnerButton = new UiDataStorageNodeUrlButton("https://privacy.example/partners", "Our Partners");
        public UiDataStorageNodeUrlButton iosResetButton = new UiDataStorageNodeUrlButton("https://privacy.example/reset-ios", "Reset Advertising Identifier");
        public UiDataStorageNodeUrlButton androidResetButton = new UiDataStorageNodeUrlButton("https://privacy.example/reset-android", "Reset Advertising ID");
        public UiDataStorageNodeSwitch ageSwitch;
        public UiDataStorageNodeSwitch adsSwitch;
        public UiDataStorageNodeSwitch analyticsSwitch;
        // Text inputs here, despite the names (the main menu's nameButton is a button).
        public UiDataStorageNodeInputField nameButton;
        public UiDataStorageNodeInputField emailButton;
        public UiDataStorageNodeText idfaText;
        public UiDataStorageNodeText accessTitleText;
        /// <summary>
        /// Two titles for the single accessTitleText node; unlike webClose they are plain text, not
        /// keys.
        /// </summary>
        public string accessTitle = "ACCESS MY DATA";
        public string deleteTitle = "DELETE MY DATA";
        // A localisation key.
        public string webClose = "gdpr.web_close";
    }
}
