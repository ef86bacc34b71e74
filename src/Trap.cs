/*
 * A trap that closes on an enemy in the Attacking state, then fades out and removes itself.
 * Closing disables the collider, destroys the child objects and plays the Closing animation.
 * OnClosed records the time and notifies GameLogic, and from then on UpdateInternal counts down
 * removeDelayAfterClosed.
 */
using UnityEngine;

public class Trap : DynamicGameObjectBase
{
    public float removeDelayAfterClosed;

    private float closedTimestamp;

    private GameLogic gameLogic;

    void Awake()
    {
        gameLogic = GameObject.Find("GameLogic").GetComponent<GameLogic>();
    }

    protected override void StartInternal() {}

    protected override void UpdateInternal()
    {
        // Zero means the trap has not closed yet. Example: with delay 3 and a close at time 10,
        // alpha is 0.5 at 12.75 and the trap is destroyed at 13.
        if (closedTimestamp > 0)
        {
            var value = closedTimestamp + removeDelayAfterClosed - Time.time;
            if (value <= 0)
            {
                Destroy(gameObject);
            }
            else if (value <= 0.5f)
            {
                GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, value * 2);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Enemy") && collision.gameObject.GetComponent<Enemy>().GetCurrentState() == Enemy.EnemyState.Attacking)
        {
            CloseTrap();
        }
    }

    void CloseTrap()
    {
        GetComponent<BoxCollider2D>().enabled = false;
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);

        }
        GetComponent<Animator>().Play("Closing", 0);
    }

    void OnClosed()
    {
        closedTimestamp = Time.time;
        gameLogic.OnTrapClosed(this);
    }
}
