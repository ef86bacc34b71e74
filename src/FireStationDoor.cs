/*
 * A door that plays the Opening or Closing animator state on request, shows or hides an optional
 * arrow sprite, and exposes its state read-only. Open and Close do not assign currentState
 * themselves.
 */
using UnityEngine;

public class FireStationDoor : GameObjectBase
{
    private SpriteRenderer arrowSpriteRenderer;
    public enum State
    {
        Closed, Open, Opening, Closing
    }



    public State currentState { get; private set; }

    private void Awake()
    {        
        // The arrow renderer is taken only when the door has exactly one child. Otherwise it stays
        // null and ToggleArrow does nothing.
        arrowSpriteRenderer = transform.childCount != 1 ? null : transform.GetChild(0).GetComponent<SpriteRenderer>();
    }

    protected override void StartInternal()
    {
        
    }

    public void ToggleArrow(bool showArrow)
    {
        if(arrowSpriteRenderer != null)
        {
            arrowSpriteRenderer.enabled = showArrow;
        }
    }

    public void Open()
    {
        var anim = GetComponent<Animator>();
        anim.Play("Opening");
    }

    public void Close()
    {
        var anim = GetComponent<Animator>();
        anim.Play("Closing");
    }

    /// <summary>
    /// This is the only place in the class that assigns currentState.
    /// </summary>
    private void SetCurrentState(State s)
    {
        currentState = s;
    }
}
