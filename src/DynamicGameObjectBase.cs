/*
 * Each frame refreshes depth sorting through SetDepth when enabled, then runs the subclass's
 * UpdateInternal.
 */
using UnityEngine;

public abstract class DynamicGameObjectBase : GameObjectBase
{
    protected bool enableDynamicSorting = true;

    private void Update()
    {
        if (enableDynamicSorting)
        {
            SetDepth();
        }

        UpdateInternal();
    }

    protected abstract void UpdateInternal();
}
