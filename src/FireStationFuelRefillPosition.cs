/*
 * A trigger zone that refills one player's flamethrower fuel at a time. The first object tagged
 * Player to enter claims the spot, and only that player's own exit frees it. While the spot is
 * claimed, each stay event adds fuel scaled by Time.deltaTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class FireStationFuelRefillPosition : MonoBehaviour
{
    /// <summary>
    /// Fuel added per second of contact. For example, 10 with a Time.deltaTime of 0.02 adds 0.2 per
    /// stay call.
    /// </summary>
    public float fuelRefilledPerSecond;
    Player currentUser;
    SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Shows or hides the sprite. It does nothing if the object has no SpriteRenderer.
    /// </summary>
    public void ToggleIndicator(bool showIndicator)
    {
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = showIndicator;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Entries are ignored while the spot is claimed, so a second player cannot take it over.
        if (currentUser == null && collision.gameObject.CompareTag("Player"))
        {
            currentUser = collision.gameObject.GetComponent<Player>();
            Debug.Log($"FireStationFuelRefillPoint used by player {currentUser.PlayerIndex}");
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (currentUser != null && collision.gameObject.CompareTag("Player"))
        {
            Player leavingPlayer = collision.gameObject.GetComponent<Player>();
            // Another player leaving does not release the claim.
            if (currentUser == leavingPlayer)
            {
                Debug.Log($"FireStationFuelRefillPoint left by player {leavingPlayer.PlayerIndex}");
                currentUser = null;
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        // Called once for each collider inside, so only the claimant's own one refills.
        if (currentUser != null && collision.gameObject == currentUser.gameObject)
        {
            currentUser.flamethrower.RefillFuel(fuelRefilledPerSecond * Time.deltaTime);
        }
    }
}
