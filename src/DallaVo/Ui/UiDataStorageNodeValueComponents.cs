/*
 * Declares non-generic subclasses of the generic node value types, one per value type: bool,
 * Color, float, int, Font, FontStyle and AspectRatioFitter.AspectMode.
 */
using UnityEngine;
using UnityEngine.UI;
namespace DallaVo.Ui
{
    public class UiDataStorageNodeAspectModeValue : UiDataStorageNodeEnumerationValue<AspectRatioFitter.AspectMode>
    {
    }
    public class UiDataStorageNodeBooleanValue : UiDataStorageNodeValue<bool>
    {
    }
    public class UiDataStorageNodeColourValue : UiDataStorageNodeValue<Color>
    {
    }
    /// <summary>
    /// Adds no members and puts no constraint on TEnumeration; only the derived classes bind it to
    /// an enum type.
    /// </summary>
    public class UiDataStorageNodeEnumerationValue<TEnumeration> : UiDataStorageNodeValue<TEnumeration>
    {
    }
    public class UiDataStorageNodeFloatValue : UiDataStorageNodeValue<float>
    {
    }
    public class UiDataStorageNodeFontStyleValue : UiDataStorageNodeEnumerationValue<FontStyle>
    {
    }
    public class UiDataStorageNodeFontValue : UiDataStorageNodeValue<Font>
    {
    }
    public class UiDataStorageNodeIntegerValue : UiDataStorageNodeValue<int>
    {
    }
}
