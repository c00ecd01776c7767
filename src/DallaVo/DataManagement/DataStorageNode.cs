using System;

namespace DallaVo.DataManagement
{
    /// <summary>
    /// Base of the data entries held by data storage assets.
    /// </summary>
    [Serializable]
    public class DataStorageNode
    {
    }
}
