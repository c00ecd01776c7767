/*
 * Gives a serializable, non-generic selector node over TemplateGameManager.StoreProductState.
 */
using System;
using DallaVo.Ui;

namespace Template
{
    [Serializable]
    public class UiDataStorageNodeSelectorStoreProductState : UiDataStorageNodeSelector<TemplateGameManager.StoreProductState>
    {
    }
}
