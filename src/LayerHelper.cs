/*
 * Moves a GameObject and all of its descendants onto one layer, given either a layer index or a
 * layer enum.
 */
using UnityEngine;

public static class LayerHelper
{
    public static void ChangeGameObjectAndChildLayer(GameObject gameObject, int toLayer)
    {
        // Passing true includes inactive children; the result also contains the object's own
        // transform.
        Transform[] allChildTransforms = gameObject.GetComponentsInChildren<Transform>(true);
        foreach (Transform transform in allChildTransforms)
        {
            transform.gameObject.layer = toLayer;
        }
    }

    public static void ChangeGameObjectAndChildLayer(GameObject gameObject, GameEnums.Layer toLayer)
    {
        // Looks up the layer by the enum member's name, so each member must match a layer name
        // defined in the project.
        int layerMaskIndex = LayerMask.NameToLayer(toLayer.ToString());

        ChangeGameObjectAndChildLayer(gameObject, layerMaskIndex);
    }
}
