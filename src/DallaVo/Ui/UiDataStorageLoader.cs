using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Resource that points at a ui data asset (the ui configuration).
    /// </summary>
    public class UiDataStorageLoader : ScriptableObject
    {
        [SerializeField]
        private UiDataStorage uiAsset;

        public UiDataStorage UiAsset => uiAsset;
    }
}
