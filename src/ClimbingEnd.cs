/*
 * Tells an Enemy-tagged collider leaving this trigger that it has left the climbing end.
 */
using UnityEngine;

public class ClimbingEnd : MonoBehaviour
{
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Enemy"))
        {
            Enemy enemy = collision.gameObject.GetComponent<Enemy>();

            enemy.OnLeaveClimbingEnd();
        }
    }
}
