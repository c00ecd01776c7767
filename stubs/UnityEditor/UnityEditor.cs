// Stand-in for the Unity editor API (namespace UnityEditor): only imported by editor-only code
// (AssetManager.cs under #if UNITY_EDITOR), which uses nothing from it; the namespace just has to exist.
namespace UnityEditor
{
}
