using System;

namespace DallaVo.DataManagement
{
    /// <summary>
    /// An entry of the application data (ApplicationDataStorage).
    /// </summary>
    [Serializable]
    public class ApplicationDataStorageNode : DataStorageNode
    {
        /// <summary>
        /// Name shown for the entry at index in the list.
        /// </summary>
        public virtual string GetDisplayName(int index, DataStorageNode[] nodeList)
        {
            return $"{GetType().Name} {index}";
        }
    }
}
