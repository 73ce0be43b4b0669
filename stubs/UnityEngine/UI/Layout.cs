// Stand-in for Unity's UnityEngine.UI CanvasScaler (scale-with-screen-size mode, matching width or
// height by matchWidthOrHeight, as the game's canvas uses) and AspectRatioFitter (sizes its
// RectTransform to aspectRatio; the parent's rect, or the screen for a root, bounds Fit/Envelope).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float matchWidthOrHeight;

		protected virtual void Update()
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null) return;
			float logWidth = Mathf.Log(Screen.width / referenceResolution.x, 2), logHeight = Mathf.Log(Screen.height / referenceResolution.y, 2);
			canvas.scaleFactor = Mathf.Pow(2, Mathf.Lerp(logWidth, logHeight, matchWidthOrHeight));
		}
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

		public AspectMode aspectMode;
		public float aspectRatio = 1;

		protected virtual void Update()
		{
			RectTransform rectTransform = transform as RectTransform;
			if (rectTransform == null || aspectMode == AspectMode.None) return;
			RectTransform parent = transform.parent as RectTransform;
			Vector2 size = rectTransform.sizeDelta, room = parent != null ? parent.rect.size : new Vector2(Screen.width, Screen.height);
			if (aspectMode == AspectMode.WidthControlsHeight) size.y = size.x / aspectRatio;
			else if (aspectMode == AspectMode.HeightControlsWidth) size.x = size.y * aspectRatio;
			// Fit in a wider room, or envelope a narrower one: the room's height decides.
			else if (room.x / room.y > aspectRatio == (aspectMode == AspectMode.FitInParent)) size = new Vector2(room.y * aspectRatio, room.y);
			else size = new Vector2(room.x, room.x / aspectRatio);
			rectTransform.sizeDelta = size;
		}
	}
}

namespace UnityEngine.UI
{
	// Stand-in for Unity's HorizontalLayoutGroup: lays its active children out in a row, left to
	// right, centred on its own position, each sizeDelta.x wide plus spacing.
	public class HorizontalLayoutGroup : UIBehaviour
	{
		public float spacing;

		protected virtual void Update()
		{
			var children = new System.Collections.Generic.List<RectTransform>();
			for (int i = 0; i < transform.childCount; i++)
			{
				var child = transform.GetChild(i) as RectTransform;
				if (child != null && child.gameObject.activeSelf) children.Add(child);
			}
			float width = 0;
			foreach (RectTransform child in children) width += child.sizeDelta.x + spacing;
			float x = transform.position.x - (width - spacing) / 2;
			foreach (RectTransform child in children)
			{
				child.position = new Vector3(x + child.sizeDelta.x / 2, transform.position.y);
				x += child.sizeDelta.x + spacing;
			}
		}
	}
}
