using UnityEngine;

/// <summary>
/// Adds nothing to the base enemy behaviour yet.
/// </summary>
public class BasicEnemy : Enemy
{
    // Start is called before the first frame update
    protected override void StartInternal()
    {
        base.StartInternal();
    }
}
