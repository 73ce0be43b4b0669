// Stand-in for Unity's UnityEngine.RectTransform on a screen-space overlay canvas: its screen
// rectangle (pixels) is centred on its world position, sized sizeDelta x lossyScale (pivot 0.5).
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);

		public Rect rect { get { return new Rect(sizeDelta * -0.5f, sizeDelta); } }

		internal bool ScreenContains(Vector2 point)
		{
			Vector3 centre = position, scale = lossyScale;
			return Mathf.Abs(point.x - centre.x) * 2 <= sizeDelta.x * Mathf.Abs(scale.x) && Mathf.Abs(point.y - centre.y) * 2 <= sizeDelta.y * Mathf.Abs(scale.y);
		}
	}
}
