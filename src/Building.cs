using UnityEngine;

/// <summary>
/// Static object with no start-up work of its own.
/// </summary>
public class Building : GameObjectBase
{
    // Start is called before the first frame update
    protected override void StartInternal() { }
}
