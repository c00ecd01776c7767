/*
 * A UiDataStorage type that declares no node fields of its own.
 */
namespace DallaVo.Ui
{
    public class UiConfigurationDataStorageAsset : UiDataStorage
    {
    }
}
