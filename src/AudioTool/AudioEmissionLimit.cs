/*
 * Serializable options for limiting audio emissions: none, per frames, per seconds, or unique.
 */
using System;

namespace AudioTool
{
    [Serializable]
    public enum AudioEmissionLimit
    {
        None,
        PerFrames,
        PerSeconds,
        Unique
    }
}
