/*
 * Drives one player character each frame from the input scheme stored for its slot in
 * StaticData.playerControlProfiles. Awake takes that slot from the object's position among its
 * parent's children, and also finds the flamethrower child and the HUD object. UpdateInternal
 * applies movement as a Rigidbody2D force. Unless the player is crafting, it then turns the aim
 * input into the flamethrower's firing flag and aim, and plays an animation clip named from the
 * moving state and a facing direction. Keyboard schemes have no separate aim input, so they fire
 * along the last direction walked.
 */
using UnityEngine;

public class Player : DynamicGameObjectBase
{
    public int forceMultiplier;
    private PlayerMovingState movingState = PlayerMovingState.Idle;
    /// <summary>
    /// Set from the aim input on each weapon update; it picks the animation only while firing.
    /// </summary>
    private PlayerDirection aimingDirection;
    /// <summary>
    /// Last direction of real movement. It is kept while idle and is also the keyboard firing
    /// direction.
    /// </summary>
    private PlayerDirection movingDirection;
    private PlayerFiringState firingState = PlayerFiringState.NotFiring;
    public Flamethrower flamethrower;

    private HUD hud;

    private enum PlayerMovingState
    {
        Walking, Idle
    }
    private enum PlayerDirection
    {
        Down, Up, Left, Right, Upright, Upleft, Downright, Downleft
    }
    private enum PlayerFiringState
    {
        Firing, NotFiring
    }

    /// <summary>
    /// Sibling index under the parent and the index into StaticData.playerControlProfiles; -1 if
    /// the object is not found.
    /// </summary>
    public int PlayerIndex { get; private set; }
    public bool IsCrafting { get; private set; }


    void Awake()
    {
        flamethrower = GetComponentInChildren<Flamethrower>();

        hud = GameObject.Find("HUD").GetComponent<HUD>();

        PlayerIndex = -1;
        // The object must have a parent. Players are told apart by their order under it, so child
        // 0 uses profile 0.
        Transform parent = transform.parent;
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform child = parent.GetChild(i);
            if (child == transform)
            {
                PlayerIndex = i;
                break;
            }
        }
    }

    public void StartCrafting()
    {
        IsCrafting = true;
        // While crafting, UpdateInternal skips the weapon and animation updates, so this clip
        // keeps playing while movement still applies.
        GetComponent<Animator>().Play("Working", 0);
    }

    public void StopCrafting()
    {
        IsCrafting = false;
    }

    protected override void StartInternal()
    {

    }

    protected override void UpdateInternal()
    {
        UpdateMoving();
        if (!IsCrafting)
        {
            UpdateWeapon();
            UpdateAnimation();
        }
    }

    private void UpdateMoving()
    {
        // The force is scaled by frame time and forceMultiplier. Example: full input (1,0) with
        // deltaTime 0.02 and forceMultiplier 100 gives (2,0), magnitude 2.
        var movingVector = GetMovingVector() * Time.deltaTime * forceMultiplier;
        var rigidbody = GetComponent<Rigidbody2D>();
        rigidbody.AddForce(movingVector);
        // Walking requires the scaled vector to exceed 1, so the threshold depends on frame time
        // and forceMultiplier. The example above counts as walking.
        movingState = movingVector.magnitude > 1.0 ? PlayerMovingState.Walking : PlayerMovingState.Idle;
        if (movingState == PlayerMovingState.Walking)
        {
            // Updated only while walking, so the player keeps facing its last heading after it
            // stops.
            movingDirection = AngleToPlayerDirection(Mathf.Atan2(movingVector.y, movingVector.x) * Mathf.Rad2Deg);
        }
    }

    private void UpdateWeapon()
    {
        var shootingVector = GetAimingVector();
        // Aim input longer than 0.3 counts as firing; smaller stick deflections are ignored.
        firingState = shootingVector.magnitude > 0.3f ? PlayerFiringState.Firing : PlayerFiringState.NotFiring;
        // A zero vector gives Atan2 0 and so Right. That case is never firing, though, so the clip
        // uses movingDirection instead.
        aimingDirection = AngleToPlayerDirection(Mathf.Atan2(shootingVector.y, shootingVector.x) * Mathf.Rad2Deg);
        flamethrower.isFiring = firingState == PlayerFiringState.Firing;
        flamethrower.SetAimingDirection(shootingVector);
    }

    private void UpdateAnimation()
    {
        var anim = GetComponent<Animator>();
        anim.Play(AssembleAnimationClipName(), 0);
    }

    private Vector2 GetMovingVector()
    {
        // Only four profiles exist, so anything that is not a joystick is one of the two keyboard
        // schemes.
        bool isJoystick = StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.Joystick0 ||
                          StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.Joystick1;
        if (isJoystick)
        {
            return new Vector2(Input.GetAxis(GetLeftStickHorizontalName()), Input.GetAxis(GetLeftStickVerticalName()));
        }
        else
        {
            return new Vector2(Input.GetAxis(GetButtonHorizontalName()), Input.GetAxis(GetButtonVerticalName()));
        }
    }

    private Vector2 GetAimingVector()
    {
        bool isJoystick = StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.Joystick0 ||
                          StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.Joystick1;
        if (isJoystick)
        {
            return new Vector2(Input.GetAxis(GetRightStickHorizontalName()), Input.GetAxis(GetRightStickVerticalName()));
        }
        else
        {
            // While fire is held, the keyboard aim is the last walking direction as a vector.
            // Diagonals have length √2, still above the 0.3 threshold. Otherwise the aim is zero,
            // which means not firing.
            return !Input.GetButton(GetButtonFireName()) ? Vector2.zero : PlayerDirectionToVector(movingDirection);
        }
    }

    private string AssembleAnimationClipName()
    {
        string result = PlayerMovingStateToString(movingState);
        // The facing part follows the aim while firing and the movement otherwise. Example: Idle
        // and firing with aim Upleft gives IdleUpleft.
        result += firingState != PlayerFiringState.Firing ? PlayerDirectionToString(movingDirection) : PlayerDirectionToString(aimingDirection);
        return result;
    }

    private PlayerDirection AngleToPlayerDirection(float angleDegrees)
    {
        // Normalizes the angle into [0, 360) first, so any degree value from Atan2 is accepted.
        while (angleDegrees < 0)
        {
            angleDegrees += 360;
        }
        while (angleDegrees >= 360)
        {
            angleDegrees -= 360;
        }

        // Eight 45-degree sectors centered on multiples of 45, counted counter-clockwise from +x
        // as Atan2 measures, so 0 is Right and 90 is Up. Example: -100 becomes 260, which lies in
        // [247.5, 292.5), so Down.
        if (angleDegrees >= 360 - 22.5 || angleDegrees < 0 + 22.5)
        {
            return PlayerDirection.Right;
        }
        else if (angleDegrees >= 45 - 22.5 && angleDegrees < 45 + 22.5)
        {
            return PlayerDirection.Upright;
        }
        else if (angleDegrees >= 90 - 22.5 && angleDegrees < 90 + 22.5)
        {
            return PlayerDirection.Up;
        }
        else if (angleDegrees >= 135 - 22.5 && angleDegrees < 135 + 22.5)
        {
            return PlayerDirection.Upleft;
        }
        else if (angleDegrees >= 180 - 22.5 && angleDegrees < 180 + 22.5)
        {
            return PlayerDirection.Left;
        }
        else if (angleDegrees >= 225 - 22.5 && angleDegrees < 225 + 22.5)
        {
            return PlayerDirection.Downleft;
        }
        else if (angleDegrees >= 270 - 22.5 && angleDegrees < 270 + 22.5)
        {
            return PlayerDirection.Down;
        }
        else
        {
            // The remaining sector, [292.5, 337.5).
            return PlayerDirection.Downright;
        }
    }

    private Vector2 PlayerDirectionToVector(PlayerDirection direction)
    {
        switch (direction)
        {
            case PlayerDirection.Down:
                return new Vector2(0, -1);
            case PlayerDirection.Up:
                return new Vector2(0, 1);
            case PlayerDirection.Left:
                return new Vector2(-1, 0);
            case PlayerDirection.Right:
                return new Vector2(1, 0);
            // Diagonal vectors are not normalized; their length is √2.
            case PlayerDirection.Upright:
                return new Vector2(1, 1);
            case PlayerDirection.Upleft:
                return new Vector2(-1, 1);
            case PlayerDirection.Downright:
                return new Vector2(1, -1);
            case PlayerDirection.Downleft:
                return new Vector2(-1, -1);
            default:
                return Vector2.zero;
        }
    }

    public void OnWeaponFuelLevelChanged(float fuelPercentage)
    {
        // Sends the weapon's fuel level to the HUD slot for this player's index.
        hud.SetFuelPercentage(PlayerIndex, fuelPercentage);
    }

    /// <summary>
    /// The returned axis names must exist in Unity's input settings. The empty fallback is not
    /// reached from GetMovingVector or GetAimingVector, which call the stick getters only for
    /// joystick profiles and the button getters only for keyboard profiles.
    /// </summary>
    private string GetLeftStickHorizontalName()
    {
        if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.Joystick0)
        {
            return "LeftStickHorizontal0";
        }
        else if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.Joystick1)
        {
            return "LeftStickHorizontal1";
        }
        return string.Empty;
    }
    private string GetLeftStickVerticalName()
    {
        if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.Joystick0)
        {
            return "LeftStickVertical0";
        }
        else if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.Joystick1)
        {
            return "LeftStickVertical1";
        }
        return string.Empty;
    }
    private string GetRightStickHorizontalName()
    {
        if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.Joystick0)
        {
            return "RightStickHorizontal0";
        }
        else if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.Joystick1)
        {
            return "RightStickHorizontal1";
        }
        return string.Empty;
    }
    private string GetRightStickVerticalName()
    {
        if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.Joystick0)
        {
            return "RightStickVertical0";
        }
        else if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.Joystick1)
        {
            return "RightStickVertical1";
        }
        return string.Empty;
    }
    private string GetButtonHorizontalName()
    {
        if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.KeyboardArrows)
        {
            return "HorizontalArrows";
        }
        else if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.KeyboardWASD)
        {
            return "HorizontalWASD";
        }
        return string.Empty;
    }
    private string GetButtonVerticalName()
    {
        if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.KeyboardArrows)
        {
            return "VerticalArrows";
        }
        else if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.KeyboardWASD)
        {
            return "VerticalWASD";
        }
        return string.Empty;
    }
    private string GetButtonFireName()
    {
        if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.KeyboardArrows)
        {
            return "FireArrows";
        }
        else if (StaticData.playerControlProfiles[PlayerIndex] == ControlProfiles.KeyboardWASD)
        {
            return "FireWASD";
        }
        return string.Empty;
    }

    /// <summary>
    /// These strings are joined into Animator state names, so they must match the clip names
    /// exactly.
    /// </summary>
    private string PlayerMovingStateToString(PlayerMovingState state)
    {
        switch (state)
        {
            case PlayerMovingState.Walking:
                return "Walking";
            case PlayerMovingState.Idle:
                return "Idle";
            default:
                return string.Empty;
        }
    }

    private string PlayerDirectionToString(PlayerDirection direction)
    {
        switch (direction)
        {
            case PlayerDirection.Down:
                return "Down";
            case PlayerDirection.Up:
                return "Up";
            case PlayerDirection.Left:
                return "Left";
            case PlayerDirection.Right:
                return "Right";
            case PlayerDirection.Upright:
                return "Upright";
            case PlayerDirection.Upleft:
                return "Upleft";
            case PlayerDirection.Downright:
                return "Downright";
            case PlayerDirection.Downleft:
                return "Downleft";
            default:
                return string.Empty;
        }
    }
}
