/*
 * Holds the canvas, animation, close button and proceed button nodes of the bonus panel.
 */
using DallaVo.Ui;

namespace Template
{
    public class UiDataPanelBonus : UiDataStorage
    {
        public UiDataStorageNodeCanvas rootCanvas;
        public UiDataStorageNodeAnimate bonusAnimate;
        public UiDataStorageNodeButton closeButton;
        public UiDataStorageNodeButton proceedButton;
    }
}
