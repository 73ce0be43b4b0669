/*
 * Extends Unity's Button so that selection, deselection, submit, cancel, click and disable are
 * each raised twice: first as a per-instance event, then as a static event that covers every
 * button. Hovering the pointer selects the button, which ties mouse and keyboard selection
 * together, and both a click and a submit end in Submit(). Clicks are ignored while the current
 * EventSystem has navigation events turned off. SetInteractable lets an assigned CanvasGroup
 * control the interactivity of the whole group.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButton : Button , ICancelHandler
{
    public delegate void UIButtonHandler(UIButton button);

    #region InstanceEvents
    public event UIButtonHandler SubmitEvent;
    public event UIButtonHandler CancelEvent;
    public event UIButtonHandler SelectEvent;
    public event UIButtonHandler DeselectEvent;
    public event UIButtonHandler PointerClickEvent;
    public event UIButtonHandler DisableEvent;
    #endregion

    #region StaticEvents
    public static event UIButtonHandler SubmitStaticEvent;
    public static event UIButtonHandler CancelStaticEvent;
    public static event UIButtonHandler SelectStaticEvent;
    public static event UIButtonHandler DeselectStaticEvent;
    public static event UIButtonHandler PointerClickStaticEvent;
    public static event UIButtonHandler DisableStaticEvent;
    #endregion

    /// <summary>
    /// Tracks hover only. It is cleared on enable and on disable so a stale value doesn't survive
    /// the button being hidden.
    /// </summary>
    private bool isMouseOver;
    
    [SerializeField] private CanvasGroup canvasGroup;
    public bool PlaySound = true;

    public bool IsMouseOver { get { return this.isMouseOver; } }
    public CanvasGroup CanvasGroup { get { return this.canvasGroup; } }
    public RectTransform RectTransform { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        if (this.RectTransform == null)
        {
            // Stays null when the transform isn't a RectTransform, because 'as' yields null on a
            // failed cast.
            this.RectTransform = this.transform as RectTransform;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        this.isMouseOver = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        this.isMouseOver = false;

        // Drops the selection if it was on this button, so the EventSystem doesn't keep a disabled
        // object selected.
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == this.gameObject)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }

        if (this.DisableEvent != null)
        {
            this.DisableEvent(this);
        }

        if (DisableStaticEvent != null)
        {
            DisableStaticEvent(this);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        // Hovering makes this the selected object, which runs OnSelect and raises the select
        // events.
        if (EventSystem.current.currentSelectedGameObject != this.gameObject)
        {
            EventSystem.current.SetSelectedGameObject(this.gameObject);
        }

        this.isMouseOver = true;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        this.isMouseOver = false;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        // The base Button click has already run by this point. When navigation is off, no click
        // events and no Submit follow.
        if (!EventSystem.current.sendNavigationEvents)
        {
            return;
        }

        if (this.PointerClickEvent != null)
        {
            this.PointerClickEvent(this);
        }

        if (PointerClickStaticEvent != null)
        {
            PointerClickStaticEvent(this);
        }

        // A mouse click doesn't pass through OnSubmit, so Submit is called here to give clicks and
        // submits a single path.
        this.Submit();
    }

    /// <summary>
    /// Button has no cancel handling of its own, so nothing from the base class runs before Cancel.
    /// </summary>
    public void OnCancel(BaseEventData eventData)
    {
        this.Cancel();
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        base.OnSubmit(eventData);

        this.Submit();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);

        if (this.SelectEvent != null)
        {
            this.SelectEvent(this);
        }

        if (SelectStaticEvent != null)
        {
            SelectStaticEvent(this);
        }
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);

        if (this.DeselectEvent != null)
        {
            this.DeselectEvent(this);
        }

        if (DeselectStaticEvent != null)
        {
            DeselectStaticEvent(this);
        }
    }

    public virtual void Submit()
    {
        if (this.SubmitEvent != null)
        {
            this.SubmitEvent(this);
        }

        if (SubmitStaticEvent != null)
        {
            SubmitStaticEvent(this);
        }
    }

    public virtual void Cancel()
    {
        if (this.CancelEvent != null)
        {
            this.CancelEvent(this);
        }

        if (CancelStaticEvent != null)
        {
            CancelStaticEvent(this);
        }
    }

    public virtual void SetInteractable(bool isInteractable)
    {
        // With a CanvasGroup, raycast blocking and interactability change for every child under
        // the group, and this button's own interactable flag is left untouched.
        if (this.CanvasGroup != null)
        {
            this.CanvasGroup.blocksRaycasts = isInteractable;
            this.CanvasGroup.interactable = isInteractable;
        }
        else
        {
            this.interactable = isInteractable;
        }
    }
}
