/*
 * Holds the store panel's UI nodes as public fields of a UiDataStorage, for other code to read and
 * write. These are a root animation, buttons, number and text displays, toggle selectors, a bounce
 * on the purchase button, page snapping over the product pages and two page lists. A second group
 * holds the template nodes of one product cell, and a third holds those of the purchase effect.
 * The class declares only fields, with no behaviour of its own.
 */
using DallaVo.Ui;
using UnityEngine;

namespace Template
{
    public class UiDataPanelStore : UiDataStorage
    {
        public UiDataStorageNodeAnimate rootAnimate;
        public UiDataStorageNodeButton backButton;
        public UiDataStorageNodeButton purchaseButton;
        public UiDataStorageNodeButton rewardButton;
        // A counter here, a plain number in the main menu.
        public UiDataStorageNodeNumberCount currency;
        public UiDataStorageNodeNumberText cost;
        public UiDataStorageNodeNumberText reward;
        public UiDataStorageNodeNumberText purchaseBadgeText;
        public UiDataStorageNodeSelectorToggle costSelector;
        public UiDataStorageNodeSelectorToggle productSelectSelector;
        public UiDataStorageNodeSelectorToggle purchaseBadgeSelector;
        public UiDataStorageNodeSelectorToggle rewardAvailableSelector;
        public UiDataStorageNodeText pageTitle;
        public UiDataStorageNodeText pageSubtitle;
        public UiDataStorageNodeText productSelectText;
        public UiDataStorageNodeText purchaseText;
        public UiDataStorageNodeBounce purchaseBounce;
        public UiDataStorageNodePageSnap productsPageSnap;
        public UiDataStorageNodeList pageListX4;
        public UiDataStorageNodeList pageListX9;

        // Template nodes of a product cell, looked up with UiDataStorageNodeCell.FindNode.
        public UiDataStorageNodeImage productIcon;
        public UiDataStorageNodeText productFooter;
        public UiDataStorageNodeText productHeader;
        public UiDataStorageNodeSelectorToggle productHeaderSelector;
        public UiDataStorageNodeSelectorStoreProductState productState;
        public UiDataStorageNodeButton productButton;
        public UiDataStorageNodeTransform productTransform;
        public UiDataStorageNodeValue<Material> unpurchasedProductMaterial;

        /// <summary>
        /// The nodes from here down belong to the purchase effect and are kept apart from the
        /// product cell template above.
        /// </summary>
        public UiDataStorageNodeSelectorToggle purchaseEffectSelector;
        public UiDataStorageNodeAnimate purchaseEffectAnimation;
        public UiDataStorageNodeImage purchaseEffectImage;
        // Spelt as the game manager reads it.
        public UiDataStorageNodeText puchaseEffectProductText;
        public UiDataStorageNodeButton purchaseEffectButton;
        public UiDataStorageNodePrefab purchaseEffectPrefab;
        public UiDataStorageNodeBounce purchaseEffectBounce;
        /// <summary>
        /// This is a value node separate from purchaseEffectBounce.animation, so changing only this
        /// one does not start that bounce, whose Refresh listens only to its own animation node.
        /// </summary>
        public UiDataStorageNodeValue<UiDataStorageNodeBounce.Animation> purchaseEffectBounceAnimation;
        public UiDataStorageNodeTransform purchaseEffectTransform;
    }
}
