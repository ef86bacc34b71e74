/// <summary>
/// Input schemes a player slot can use: two joysticks or two keyboard layouts.
/// </summary>
public enum ControlProfiles
{
    Joystick0, Joystick1, KeyboardArrows, KeyboardWASD
}
