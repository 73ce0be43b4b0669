/*
 * Forwards Unity's 2D trigger enter and exit callbacks on this object as C# events, which Arena
 * handles, and keeps a set of its colliders.
 */
using FullInspector;
using System.Collections.Generic;
using UnityEngine;

public class ArenaBounds : BaseBehavior
{
    public delegate void TriggerHandle(Collider2D collider);

    public HashSet<Collider2D> Colliders = new HashSet<Collider2D>();

    public event TriggerHandle TriggerEnter;

    public event TriggerHandle TriggerExit;

    /// <summary>
    /// The set is rebuilt from every Collider2D on this object and its children. HashSet ignores
    /// duplicates.
    /// </summary>
    protected void Reset()
    {
        Colliders.Clear();
        foreach (var coll in GetComponentsInChildren<Collider2D>())
        {
            Colliders.Add(coll);
        }
    }

    protected void OnTriggerEnter2D(Collider2D collider)
    {
        if (this.TriggerEnter != null)
        {
            this.TriggerEnter(collider);
        }
    }

    protected void OnTriggerExit2D(Collider2D collider)
    {
        if (this.TriggerExit != null)
        {
            this.TriggerExit(collider);
        }
    }
}
