using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.DataManagement
{
    /// <summary>
    /// Asset holding the application data: a list of nodes of any ApplicationDataStorageNode type (each JSON element
    /// names its class with "$type").
    /// </summary>
    public class ApplicationDataStorage : ScriptableObject
    {
        [SerializeField]
        private List<ApplicationDataStorageNode> dataStorage = new List<ApplicationDataStorageNode>();

        /// <summary>
        /// The nodes of type TNode, in list order.
        /// </summary>
        public List<TNode> GetDataStorage<TNode>() where TNode : ApplicationDataStorageNode
        {
            var nodes = new List<TNode>();
            foreach (var node in dataStorage)
            {
                if (node is TNode typedNode)
                {
                    nodes.Add(typedNode);
                }
            }

            return nodes;
        }
    }
}
