/*
 * Holds the canvas and message text nodes of the busy panel.
 */
using DallaVo.Ui;

namespace Template
{
    public class UiDataPanelBusy : UiDataStorage
    {
        public UiDataStorageNodeCanvas rootCanvas;
        public UiDataStorageNodeText messageText;
    }
}
