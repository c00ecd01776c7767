using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Base of the panel data classes: ScriptableObjects whose public fields are the nodes of a ui scene.
    /// </summary>
    public class UiDataStorage : ScriptableObject
    {
        /// <summary>
        /// The node fields by name, for look-ups and for printing what the panel shows.
        /// </summary>
        public IEnumerable<KeyValuePair<string, UiDataStorageNode>> Nodes
        {
            get
            {
                return GetType().GetFields()
                    .Where(member => typeof(UiDataStorageNode).IsAssignableFrom(member.FieldType))
                    .Select(member => new KeyValuePair<string, UiDataStorageNode>(member.Name, (UiDataStorageNode)member.GetValue(this)));
            }
        }
    }
}
