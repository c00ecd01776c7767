/*
 * Holds the nodes of the continue panel: selectors keyed by the game manager's ContinueButton and
 * MenuState types, the continue, skip, no-thanks and share buttons, and the score and price texts.
 */
using DallaVo.Ui;

namespace Template
{
    public class UiDataPanelContinue : UiDataStorage
    {
        public UiDataStorageNodeSelectorBitmask<TemplateGameManager.ContinueButton> continueState;
        public UiDataStorageNodeSelector<TemplateGameManager.MenuState> menuSelector;
        public UiDataStorageNodeSelectorToggle scoreSelector;
        public UiDataStorageNodeButton continueButton;
        public UiDataStorageNodeButton skipButton;
        public UiDataStorageNodeButton skipButtonIAP;
        public UiDataStorageNodeButton noThanksButton;
        public UiDataStorageNodeButton shareButton;
        public UiDataStorageNodeText noThanksText;
        public UiDataStorageNodeText skipPrice;
        public UiDataStorageNodeNumberText score;
        public UiDataStorageNodeNumberText highScore;
    }
}
