/*
 * Serializable set of seven UI interaction events, from selection and submission to pointer enter,
 * exit and click.
 */
using System;

namespace AudioTool
{
    [Serializable]
    public enum UIEvent
    {
        Select,
        Deselect,
        Submit,
        Cancel,
        PointerEnter,
        PointerExit,
        PointerClick
    }
}
