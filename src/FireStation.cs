/*
 * A building that collects its door and fuel-refill child components once in Awake and forwards
 * open, close and indicator requests to each of them. Doors are skipped when they are already in
 * or heading to the requested state.
 */
using UnityEngine;

/// <summary>
/// The FireStation will handle door open/close animations and be responsible for refilling fire-related features
/// </summary>
public class FireStation : Building
{
    private FireStationDoor[] doors;
    private FireStationFuelRefillPosition[] refillPositions;

    private void Awake()
    {
        // Children are gathered once, so doors or refill positions added later are not reached.
        doors = gameObject.GetComponentsInChildren<FireStationDoor>();

        refillPositions = gameObject.GetComponentsInChildren<FireStationFuelRefillPosition>();
    }
    public void OpenDoors()
    {
        foreach(var door in doors)
        {
            var state = door.currentState;

            // Open is called only on doors whose state is Closed or Closing.
            if (state == FireStationDoor.State.Open || state == FireStationDoor.State.Opening) continue;

            door.Open();
        }
    }

    public void CloseDoors()
    {
        foreach (var door in doors)
        {
            var state = door.currentState;

            // Close is called only on doors whose state is Open or Opening.
            if (state == FireStationDoor.State.Closed || state == FireStationDoor.State.Closing) continue;

            door.Close();
        }
    }


    public void ToggleRefillAreaIndicators(bool showIndicators)
    {
        foreach(var refillPosition in refillPositions)
        {
            refillPosition.ToggleIndicator(showIndicators);
        }
    }

    /// <summary>
    /// The crafting-slot arrows belong to the doors, so this delegates to each door.
    /// </summary>
    public void ToggleCraftingSlotArrows(bool showArrows)
    {
        foreach (var door in doors)
        {
            door.ToggleArrow(showArrows);
        }
    }
}
