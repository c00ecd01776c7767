/*
 * Holds the settings and close button nodes of the consent banner.
 */
using DallaVo.Ui;

namespace Template
{
    public class UiDataPanelGdprBanner : UiDataStorage
    {
        public UiDataStorageNodeButton settingsButton;
        public UiDataStorageNodeButton closeButton;
    }
}
