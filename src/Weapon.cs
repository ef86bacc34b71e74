/*
 * Base for weapons: Awake finds the owning Player above it, and Start sets isFiring to false.
 */
using UnityEngine;

public abstract class Weapon : MonoBehaviour
{
    public bool isFiring { get; set; }
    public Player OwnerPlayer { get; private set; }


    protected Weapon() {}

    protected void Awake()
    {
        OwnerPlayer = gameObject.GetComponentInParent<Player>();
    }

    // Use this for initialization
    protected virtual void Start () {
        isFiring = false;
    }
}
