/*
 * Holds the tips panel's nodes as fields of a UiDataStorage: root canvas and canvas group, a tap
 * button, title and body texts with toggle selectors, and number texts for the page and the page
 * count.
 */
using DallaVo.Ui;

namespace Template
{
    public class UiDataPanelTips : UiDataStorage
    {
        public UiDataStorageNodeCanvas rootCanvas;
        public UiDataStorageNodeCanvasGroup rootCanvasGroup;
        public UiDataStorageNodeButton tapButton;
        public UiDataStorageNodeText titleText;
        public UiDataStorageNodeText bodyText;
        public UiDataStorageNodeSelectorToggle titleSelector;
        public UiDataStorageNodeSelectorToggle pageSelector;
        public UiDataStorageNodeNumberText pageNumber;
        public UiDataStorageNodeNumberText pageCount;
    }
}
