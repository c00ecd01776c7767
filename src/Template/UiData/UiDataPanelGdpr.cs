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
        public UiDataStorageNodeUrlButton policyButton;
        public UiDataStorageNodeUrlButton partnerButton;
        public UiDataStorageNodeUrlButton iosResetButton;
        public UiDataStorageNodeUrlButton androidResetButton;
        public UiDataStorageNodeSwitch ageSwitch;
        public UiDataStorageNodeSwitch adsSwitch;
        public UiDataStorageNodeSwitch analyticsSwitch;
        // Text inputs here, despite the names (the main menu's nameButton is a button).
        public UiDataStorageNodeInputField nameButton;
        public UiDataStorageNodeInputField emailButton;
        public UiDataStorageNodeText idfaText;
        public UiDataStorageNodeText accessTitleText;
        public string accessTitle;
        public string deleteTitle;
        public string webClose;
    }
}
