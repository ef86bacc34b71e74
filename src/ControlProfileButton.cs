/*
 * Pairs a player index with a control profile for a button.
 */
using UnityEngine;

public class ControlProfileButton : MonoBehaviour
{
    public int playerIndex;
    public ControlProfiles profile;
}
