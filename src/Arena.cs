/*
 * Keeps, for each player trigger, a count of how many valid-bounds and invalid-bounds trigger
 * colliders it overlaps right now, and each physics step kills or revives players from those
 * counts. Two ArenaBounds objects raise trigger enter and exit events. Awake subscribes to them,
 * and the handlers raise or lower the counts in a dictionary keyed by PlayerArenaTrigger.
 * FixedUpdate reads that dictionary and calls KillPlayer or ResurrectPlayer, each of which raises
 * its event. Reset builds default bounds objects in the editor, OnDisable drops all counts, and a
 * detected winner shows the end-of-round particles.
 */
using FullInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Arena : BaseBehavior
{
    /// <summary>
    /// Overlap counts for one player trigger. It is a struct, so every handler changes a copy and
    /// must write it back into the dictionary.
    /// </summary>
    public struct ArenaBoundCollisions
    {
        public int ValidBoundsCollisions;
        public int InvalidBoundsCollisions;
    }

    public delegate void PlayerArenaHandler(Arena arena, PlayerController player);

    public delegate void ArenaHandler(Arena arena);

    /// <summary>
    /// Area a player must overlap with at least one trigger collider to stay alive.
    /// </summary>
    public ArenaBounds ValidArenaBounds;

    /// <summary>
    /// Any overlap with these triggers kills a player, even one that is also inside the valid
    /// bounds.
    /// </summary>
    public ArenaBounds InvalidArenaBounds;

    public List<PlayerController> Players = new List<PlayerController>();

    public bool EmitPlayerExitedSound = true;

    public bool EmitPlayerEnteredSound = true;

    public bool IsNight;

    [SerializeField]
    private AudioTool.AudioBankField audioBank = new AudioTool.AudioBankField();

    [SerializeField]
    private GameObject endOfRoundParticles;

    /// <summary>
    /// An entry is created on the first enter into either bounds. It stays, even at zero counts,
    /// until OnDisable clears the dictionary.
    /// </summary>
    private Dictionary<PlayerArenaTrigger, ArenaBoundCollisions> playerBoundsCollisions =
        new Dictionary<PlayerArenaTrigger, ArenaBoundCollisions>();

    public event PlayerArenaHandler PlayerExitedArena;

    public event PlayerArenaHandler PlayerEnteredArena;

    /// <summary>
    /// Static, so subscribers hear from every Arena. It is raised at the end of Awake, after the
    /// bounds handlers are wired.
    /// </summary>
    public static event ArenaHandler Awoken;

    /// <summary>
    /// Editor Reset: it reuses child ArenaBounds found by a name substring and creates whichever of
    /// the two is missing.
    /// </summary>
    protected void Reset()
    {
        ValidArenaBounds = GetComponentsInChildren<ArenaBounds>().FirstOrDefault(ab => ab.name.Contains("Valid"));
        InvalidArenaBounds = GetComponentsInChildren<ArenaBounds>().FirstOrDefault(ab => ab.name.Contains("Invalid"));

        if (ValidArenaBounds == null)
        {
            // A new bounds object sits at the arena origin, first among the children, on the
            // "Arena Triggers" layer.
            ValidArenaBounds = new GameObject("ValidArenaBounds").AddComponent<ArenaBounds>();
            ValidArenaBounds.transform.parent = this.transform;
            ValidArenaBounds.transform.SetAsFirstSibling();
            ValidArenaBounds.transform.localPosition = Vector3.zero;
            ValidArenaBounds.gameObject.layer = LayerMask.NameToLayer("Arena Triggers");

            // The child colliders attach to this kinematic body, so Unity sends their trigger
            // messages to this GameObject, where ArenaBounds forwards them. NeverSleep stops the
            // motionless body from going to sleep.
            var body = ValidArenaBounds.gameObject.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            body.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            body.sleepMode = RigidbodySleepMode2D.NeverSleep;

            // The default valid area is one trigger circle of radius 15 units, registered in
            // Colliders.
            var validCollider = new GameObject("CircleArenaBounds").AddComponent<CircleCollider2D>();
            validCollider.radius = 15;
            validCollider.transform.SetParent(ValidArenaBounds.transform);
            validCollider.transform.localPosition = Vector3.zero;
            validCollider.gameObject.layer = LayerMask.NameToLayer("Arena Triggers");
            validCollider.isTrigger = true;

            this.ValidArenaBounds.Colliders.Add(validCollider);
        }

        // Invalid bounds get a body but no collider here, so they stay empty until colliders are
        // added as children.
        if (InvalidArenaBounds == null)
        {
            InvalidArenaBounds = new GameObject("InvalidArenaBounds").AddComponent<ArenaBounds>();
            InvalidArenaBounds.transform.parent = this.transform;
            InvalidArenaBounds.transform.SetAsFirstSibling();
            InvalidArenaBounds.transform.localPosition = Vector3.zero;
            InvalidArenaBounds.gameObject.layer = LayerMask.NameToLayer("Arena Triggers");

            var body = InvalidArenaBounds.gameObject.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            body.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            body.sleepMode = RigidbodySleepMode2D.NeverSleep;
        }

        // Sorting by name gives a stable order, whatever order FindObjectsOfType returns.
        Players = FindObjectsOfType<PlayerController>().OrderBy(p => p.name).ToList();
    }

    /// <summary>
    /// With the counts gone, FixedUpdate has nothing to check until new trigger enters rebuild the
    /// entries.
    /// </summary>
    protected virtual void OnDisable()
    {
        playerBoundsCollisions.Clear();
    }

    protected override void Awake()
    {
        base.Awake();

        // The static event outlives this object, which is why OnDestroy unsubscribes.
        NetworkGameManager.WinnerDetected += OnWinnerDetected;

        ValidArenaBounds.TriggerEnter += this.ValidArenaBoundsOnTriggerEnter;
        ValidArenaBounds.TriggerExit += this.ValidArenaBoundsOnTriggerExit;
        InvalidArenaBounds.TriggerEnter += this.InvalidArenaBoundsOnTriggerEnter;
        InvalidArenaBounds.TriggerExit += this.InvalidArenaBoundsOnTriggerExit;

        if (endOfRoundParticles != null)
        {
            // The particles stay hidden until OnWinnerDetected turns them on.
            endOfRoundParticles.SetActive(false);
        }

        if (Awoken != null)
        {
            Awoken(this);
        }
    }

    /// <summary>
    /// Mirrors Awake. Without it, the static WinnerDetected event would keep calling a destroyed
    /// arena.
    /// </summary>
    protected void OnDestroy()
    {
        NetworkGameManager.WinnerDetected -= OnWinnerDetected;

        ValidArenaBounds.TriggerEnter -= this.ValidArenaBoundsOnTriggerEnter;
        ValidArenaBounds.TriggerExit -= this.ValidArenaBoundsOnTriggerExit;
        InvalidArenaBounds.TriggerEnter -= this.InvalidArenaBoundsOnTriggerEnter;
        InvalidArenaBounds.TriggerExit -= this.InvalidArenaBoundsOnTriggerExit;
    }

    /// <summary>
    /// Invalid overlaps take precedence. For example, valid 1 and invalid 1 kills a live player.
    /// Valid 2 and invalid 0 keeps them alive. A dead player with valid 1 and invalid 0 is revived.
    /// Players with no entry are never checked.
    /// </summary>
    protected void FixedUpdate()
    {
        foreach (var playerCollisions in playerBoundsCollisions)
        {
            var playerController = playerCollisions.Key.PlayerController;
            var boundsCollisions = playerCollisions.Value;

            if (playerController.IsAlive)
            {
                if (boundsCollisions.InvalidBoundsCollisions > 0 || boundsCollisions.ValidBoundsCollisions == 0)
                {
                    this.KillPlayer(playerController);
                }
            }
            else
            {
                if (boundsCollisions.InvalidBoundsCollisions == 0 && boundsCollisions.ValidBoundsCollisions > 0)
                {
                    this.ResurrectPlayer(playerController);
                }
            }
        }
    }

    private void ValidArenaBoundsOnTriggerEnter(Collider2D collider)
    {
        var playerArenaTrigger = collider.GetComponent<PlayerArenaTrigger>();
        if (playerArenaTrigger != null)
        {
            // TryGetValue leaves abc at its default (both counts zero) when there is no entry, so
            // the first enter stores a count of 1.
            ArenaBoundCollisions abc;
            this.playerBoundsCollisions.TryGetValue(playerArenaTrigger, out abc);
            abc.ValidBoundsCollisions++;
            this.playerBoundsCollisions[playerArenaTrigger] = abc;
        }
    }

    /// <summary>
    /// An exit with no recorded entry is ignored instead of creating an entry with a count of -1.
    /// </summary>
    private void ValidArenaBoundsOnTriggerExit(Collider2D collider)
    {
        var playerArenaTrigger = collider.GetComponent<PlayerArenaTrigger>();
        ArenaBoundCollisions abc;
        if (playerArenaTrigger != null && this.playerBoundsCollisions.TryGetValue(playerArenaTrigger, out abc))
        {
            abc.ValidBoundsCollisions--;
            this.playerBoundsCollisions[playerArenaTrigger] = abc;
        }
    }

    private void InvalidArenaBoundsOnTriggerEnter(Collider2D collider)
    {
        var playerArenaTrigger = collider.GetComponent<PlayerArenaTrigger>();
        if (playerArenaTrigger != null)
        {
            ArenaBoundCollisions abc;
            this.playerBoundsCollisions.TryGetValue(playerArenaTrigger, out abc);
            abc.InvalidBoundsCollisions++;
            this.playerBoundsCollisions[playerArenaTrigger] = abc;
        }
    }

    private void InvalidArenaBoundsOnTriggerExit(Collider2D collider)
    {
        var playerArenaTrigger = collider.GetComponent<PlayerArenaTrigger>();
        ArenaBoundCollisions abc;
        if (playerArenaTrigger != null && this.playerBoundsCollisions.TryGetValue(playerArenaTrigger, out abc))
        {
            abc.InvalidBoundsCollisions--;
            this.playerBoundsCollisions[playerArenaTrigger] = abc;
        }
    }

    /// <summary>
    /// Called only for live players, so the event fires once per death, not on every step.
    /// </summary>
    private void KillPlayer(PlayerController player)
    {
        player.IsAlive = false;

        if (this.EmitPlayerExitedSound)
        {
        }

        if (this.PlayerExitedArena != null)
        {
            this.PlayerExitedArena(this, player);
        }
    }

    /// <summary>
    /// While CannotResurrect is set, the player stays dead with no event, and FixedUpdate retries
    /// every physics step.
    /// </summary>
    private void ResurrectPlayer(PlayerController player)
    {
        if (player.CannotResurrect)
            return;

        player.IsAlive = true;

        if (this.EmitPlayerEnteredSound)
        {
        }

        if (this.PlayerEnteredArena != null)
        {
            this.PlayerEnteredArena(this, player);
        }
    }

    /// <summary>
    /// The particles are shown whichever team wins.
    /// </summary>
    private void OnWinnerDetected(PlayerTeam winner)
    {
        if (this.endOfRoundParticles != null)
        {
            this.endOfRoundParticles.SetActive(true);
        }
    }
}
