// Stand-in for Unity's UnityEngine.EventSystems (uGUI event system): UIBehaviour, the current
// EventSystem with its selection and raycasts over the screen rectangles of UI graphics, event
// data, handler interfaces and ExecuteEvents.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

		/// <summary>
		/// Here the most recently enabled system is current and there is no setter. Unity returns
		/// the first enabled system in its list, and its setter moves another system to the front.
		/// </summary>
		public static EventSystem current { get { return enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null; } }

		public static void ResetInternal() { enabledSystems.Clear(); }

		public bool sendNavigationEvents = true;
		public GameObject currentSelectedGameObject { get; private set; }
		public bool alreadySelecting { get; private set; }

		protected override void OnEnable() { base.OnEnable(); enabledSystems.Add(this); }
		protected override void OnDisable() { enabledSystems.Remove(this); base.OnDisable(); }

		public void SetSelectedGameObject(GameObject selected)
		{
			if (alreadySelecting)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			if (selected == currentSelectedGameObject) return;
			alreadySelecting = true;
			BaseEventData eventData = new BaseEventData(this);
			ExecuteEvents.Execute<IDeselectHandler>(currentSelectedGameObject, eventData, (handler, data) => handler.OnDeselect(data));
			currentSelectedGameObject = selected;
			ExecuteEvents.Execute<ISelectHandler>(selected, eventData, (handler, data) => handler.OnSelect(data));
			alreadySelecting = false;
		}

		/// <summary>
		/// Active raycast-target graphics whose screen rectangle holds the point and whose canvas
		/// groups block raycasts, front to back: higher root canvas sortingOrder first, then later in
		/// hierarchy draw order first.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			// Hits come straight from every Graphic in the scene. Unity gathers them through
			// raycaster components such as GraphicRaycaster, so a canvas without one is never hit
			// there.
			raycastResults.Clear();
			List<(List<int> order, int index, GameObject gameObject)> hits = new List<(List<int>, int, GameObject)>();
			Graphic[] graphics = FindObjectsOfType<Graphic>();
			for (int i = 0; i < graphics.Length; i++)
			{
				RectTransform rectTransform = graphics[i].transform as RectTransform;
				if (!graphics[i].raycastTarget || !graphics[i].isActiveAndEnabled || rectTransform == null || !rectTransform.ScreenContains(eventData.position)) continue;
				List<int> order = new List<int>();
				int sortingOrder = 0;
				bool blocked = false;
				for (Transform t = rectTransform; t != null; t = t.parent)
				{
					order.Insert(0, t.GetSiblingIndex());
					CanvasGroup group = t.GetComponent<CanvasGroup>();
					if (group != null && group.enabled && !group.blocksRaycasts) blocked = true;
					Canvas canvas = t.GetComponent<Canvas>();
					if (canvas != null) sortingOrder = canvas.sortingOrder;
				}
				order.Insert(0, sortingOrder);
				if (!blocked) hits.Add((order, i, graphics[i].gameObject));
			}
			hits.Sort((a, b) => { int c = CompareOrder(b.order, a.order); return c != 0 ? c : b.index - a.index; });
			foreach (var hit in hits) raycastResults.Add(new RaycastResult { gameObject = hit.gameObject });
		}

		// A parent draws before (behind) its children.
		private static int CompareOrder(List<int> a, List<int> b)
		{
			for (int i = 0; i < a.Count && i < b.Count; i++) if (a[i] != b[i]) return a[i].CompareTo(b[i]);
			return a.Count.CompareTo(b.Count);
		}
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is dropped in this stub. Unity's BaseEventData keeps it to
		/// expose currentInputModule and selectedObject.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public GameObject pointerEnter;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		/// <summary>
		/// Calls the functor on every active and enabled T on the target; a handler's exception is
		/// logged and the others still run.
		/// </summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			List<T> handlers = Handlers<T>(target);
			foreach (T handler in handlers)
			{
				try { functor(handler, eventData); }
				catch (Exception e) { Debug.LogException(e); }
			}
			return handlers.Count > 0;
		}

		/// <summary>
		/// The object or its nearest ancestor that handles T.
		/// </summary>
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent) if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
			return null;
		}

		private static List<T> Handlers<T>(GameObject target)
		{
			List<T> handlers = new List<T>();
			if (target == null) return handlers;
			foreach (Component component in target.GetComponents<Component>())
				if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled)) handlers.Add(handler);
			return handlers;
		}
	}
}
