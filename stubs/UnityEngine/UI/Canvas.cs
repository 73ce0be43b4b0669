// Stand-in for Unity's UnityEngine.Canvas (screen-space overlay: sort order and scale factor) and
// UnityEngine.CanvasGroup (blocksRaycasts filters EventSystem raycasts, interactable gates
// Selectable.IsInteractable, for the group's object and its children).
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public float scaleFactor = 1;
		public int sortingOrder;
	}

	public sealed class CanvasGroup : Behaviour
	{
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}
}
