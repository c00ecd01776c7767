/*
 * Serializable node kinds that hold the values a panel element shows, each with a ToString that
 * sums up its state as short text. Value nodes wrap their data in UiDataStorageNodeValue or
 * UiDataStorageNodeBooleanValue holders. A cell keeps its own node for each template node and
 * creates it the first time it is asked for. List and cell texts are built by joining the texts of
 * the nodes they hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DallaVo.Ui
{
    [Serializable]
    public class UiDataStorageNodeText : UiDataStorageNode
    {
        /// <summary>
        /// A holder is created up front, so ToString can call it without a null check.
        /// </summary>
        public UiDataStorageNodeValue<string> text = new UiDataStorageNodeValue<string>();

        public override string ToString()
        {
            return text.ToString();
        }
    }

    [Serializable]
    public class UiDataStorageNodeNumberText : UiDataStorageNode
    {
        /// <summary>
        /// SetNumber is the only writer, and ToString gives the plain integer text; for example, 42
        /// gives "42".
        /// </summary>
        public int Number { get; private set; }

        public void SetNumber(int number)
        {
            Number = number;
        }

        public override string ToString()
        {
            return Number.ToString();
        }
    }

    [Serializable]
    public class UiDataStorageNodeImage : UiDataStorageNode
    {
        public UiDataStorageNodeBooleanValue disabled = new UiDataStorageNodeBooleanValue();
        public UiDataStorageNodeValue<Sprite> sprite = new UiDataStorageNodeValue<Sprite>();
        public UiDataStorageNodeValue<Material> material = new UiDataStorageNodeValue<Material>();

        public override string ToString()
        {
            // Only the disabled flag shapes the text; the sprite and material play no part in it.
            return disabled.Value ? "hidden" : "shown";
        }
    }

    /// <summary>
    /// Placement of an element; no layout is written, so every element, following another or not, sits at
    /// the empty rectangle.
    /// </summary>
    [Serializable]
    public class UiDataStorageNodeTransform : UiDataStorageNode
    {
        public enum FollowMode
        {
            Rectangle,
        }

        public void FollowOtherElement(UiDataStorageNodeTransform other, FollowMode mode)
        {
        }

        public void UnfollowOtherElement()
        {
        }
    }

    /// <summary>
    /// A list whose elements are clones of its template row (UiManager.CloneListElement).
    /// </summary>
    [Serializable]
    public class UiDataStorageNodeList : UiDataStorageNode
    {
        /// <summary>
        /// The readonly applies to the reference only, so elements can still be added, as
        /// UiManager.CloneListElement does.
        /// </summary>
        public readonly List<UiDataStorageNode> Elements = new List<UiDataStorageNode>();

        public override string ToString()
        {
            // Each element's ToString is used; two text elements "a" and "b" give "[a; b]", and an
            // empty list gives "[]".
            return "[" + string.Join("; ", Elements) + "]";
        }
    }

    /// <summary>
    /// A cloned row: it holds its own copy of each template node of the panel.
    /// </summary>
    [Serializable]
    public class UiDataStorageNodeCell : UiDataStorageNode
    {
        /// <summary>
        /// Keyed by the template node object; the value is this cell's own node for that template.
        /// </summary>
        public readonly Dictionary<UiDataStorageNode, UiDataStorageNode> Nodes = new Dictionary<UiDataStorageNode, UiDataStorageNode>();

        public TNode FindNode<TNode>(UiDataStorageNode templateNode) where TNode : UiDataStorageNode
        {
            // On a miss, a fresh instance of the template's runtime type is made with its
            // parameterless constructor, so it holds default values and not the template's values.
            // Later calls return that same instance.
            if (!Nodes.TryGetValue(templateNode, out var node))
            {
                node = (UiDataStorageNode)Activator.CreateInstance(templateNode.GetType());
                Nodes.Add(templateNode, node);
            }

            // The cast throws InvalidCastException when TNode does not match the template's actual
            // type.
            return (TNode)node;
        }

        public override string ToString()
        {
            // Empty texts are dropped so they add no extra spaces; a text "Hi" with a shown image
            // gives "Hi shown", in the dictionary's enumeration order.
            return string.Join(" ", Nodes.Values.Select(node => node.ToString()).Where(text => text.Length > 0));
        }
    }

    [Serializable]
    public class UiDataStorageNodeCanvas : UiDataStorageNode
    {
        public UiDataStorageNodeBooleanValue disabled = new UiDataStorageNodeBooleanValue();

        public override string ToString()
        {
            return disabled.Value ? "hidden" : "shown";
        }
    }

    [Serializable]
    public class UiDataStorageNodeCanvasGroup : UiDataStorageNode
    {
        public UiDataStorageNodeBooleanValue interactable = new UiDataStorageNodeBooleanValue();

        public override string ToString()
        {
            // Only a value explicitly assigned false reads "not interactable"; an unassigned flag
            // counts as interactable.
            return interactable.Assigned && !interactable.Value ? "not interactable" : "interactable";
        }
    }

    [Serializable]
    public class UiDataStorageNodePrefab : UiDataStorageNode
    {
        public UiDataStorageNodeValue<GameObject> prefab = new UiDataStorageNodeValue<GameObject>();

        public override string ToString()
        {
            // Unity's overloaded != treats a destroyed prefab as null, which gives the empty text.
            return prefab.Assigned && prefab.Value != null ? prefab.Value.name : "";
        }
    }
}
