// Part of the stand-in for the Unity engine: a CanvasGroup keeps its values; interactable and blocksRaycasts
// also apply to the selectables and graphics below it (see UIBehaviour.GroupsAllow).
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's, this lacks ignoreParentGroups, so every parent group counts.
    /// </summary>
    public sealed class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
