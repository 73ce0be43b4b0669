/*
 * Points an object on the ArenaTriggers layer back to its player's controller, which Reset finds
 * among the parents.
 */
using UnityEngine;

public class PlayerArenaTrigger : MonoBehaviour
{
    [SerializeField]
    private PlayerController playerController;

    public PlayerController PlayerController
    {
        get { return playerController; }
    }

    protected void Reset()
    {
        playerController = GetComponentInParent<PlayerController>();
        gameObject.layer = GameLayers.ArenaTriggers.Value;
    }
}
