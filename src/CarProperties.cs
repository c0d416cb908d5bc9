using System.Linq;

namespace Cars
{
    /// <summary>
    /// A collection of properties that define the behaviour and movement of a car
    /// </summary>
    public class CarProperties
    {
        /// <summary>
        /// rotation is controlled automatically based on front and rear wheel height differences. the back wheels will match the rotation of the front wheels
        /// </summary>
        public const int ROTATION_CONTROL_TYPE_AUTO = 0;

        /// <summary>
        /// rotation is disabled. the car will be rotated automatically based on the direction of the front wheels and the direction of travel
        /// </summary>
        public const int ROTATION_CONTROL_TYPE_DIRECTION = 1;

        /// <summary>
        /// rotation is controlled manually by the left and right arrow keys
        /// </summary>
        public const int ROTATION_CONTROL_TYPE_MANUAL = 2;

        /// <summary>
        /// The car's drive is controlled by the player. (unlimited energy or throttle)
        /// </summary>
        public const int DRIVE_CONTROL_TYPE_NORMAL = 0;

        /// <summary>
        /// drive is controlled via spinning the wheels at a target RPM, and reducing the RPM as throttle reduces. this creates a speed drop effect in the car as throttle reduces
        /// </summary>
        public const int DRIVE_CONTROL_TYPE_TARGETSPEED = 1;

        /// <summary>
        /// no weapon. (test value)
        /// </summary>
        public const int WEAPON_TYPE_NONE = 0;

        /// <summary>
        /// rocket launcher (test weapon)
        /// </summary>
        public const int WEAPON_TYPE_ROCKET = 1;

        /// <summary>
        /// the maximum speed of the car's wheels, measured in radians per second (default: 20 radians per second = 190 RPM)
        /// </summary>
        public float MaxMotorSpeed;

        /// <summary>
        /// the time, in seconds until the self-right ability starts to take effect
        /// </summary>
        public float SelfRightTimeStart;

        /// <summary>
        /// the time, in seconds until the self-right ability takes full effect (normal upright position. must be self-righting for this amount of time to right itself fully)
        /// </summary>
        public float SelfRightTimeFull;

        /// <summary>
        /// the amount of force applied to the car while self-righting (default: 50000)
        /// </summary>
        public float SelfRightStrength;

        /// <summary>
        /// the angle (expressed as a coefficient of PI) beyond which the car will not self-right
        /// </summary>
        public float SelfRightCutoff;

        /// <summary>
        /// the amount of strength applied to perform a rotation. only used when RotationControlType = ROTATION_CONTROL_TYPE_MANUAL
        /// </summary>
        public float RotationControlStrength;

        /// <summary>
        /// determined how the drive motor functions. 0 = normal driving, 1 = target speed driving (car speed is synchronized with wheel RPM)
        /// </summary>
        public int DriveControlType;

        /// <summary>
        /// determines the type of weaponry on this car. 0 = no weapon
        /// </summary>
        public int WeaponType;

        /// <summary>
        /// contains the value of the rotation control type of the vehicle (0 = automatic, 1 = direction, 2 = manual)
        /// </summary>
        public int RotationControlType;

        /// <summary>
        /// the minimum throttle the car is allowed to have. use this value to prevent the car from stopping or reversing (0 means the car can come to a full stop)
        /// </summary>
        public float MinThrottle;

        /// <summary>
        /// the maximum throttle the car is allowed to have. use this value to prevent the car from speeding past its targeted velocity (1 means no throttle cap)
        /// </summary>
        public float MaxThrottle;

        /// <summary>
        /// the rate by which throttle changes per second (0.25 means throttle will change by 25% every second, in either direction)
        /// </summary>
        public float ThrottleChangeRate;

        /// <summary>
        /// the distance between the wheels, beyond which the wheels will break, and the car will no longer function normally (balance impaired, reduced speed) (default: 1.5)
        /// </summary>
        public float WheelBrokenDistance;

        /// <summary>
        /// the amount of time it takes to repair the wheels if they have been broken due to exceeding WheelBrokenDistance
        /// </summary>
        public float WheelBrokenResetTime;

        /// <summary>
        /// The car's maximum health (default: 2.6)
        /// </summary>
        public float MaxHealth;

        /// <summary>
        /// The rate at which the health regenerates while full health on the ground (default: 0.23)
        /// </summary>
        public float HealthRegen;

        /// <summary>
        /// The amount that the car jumps (default: 10000)
        /// </summary>
        public float JumpForce;

        /// <summary>
        /// The amount of time the car must be on the ground to jump again (default: 2)
        /// </summary>
        public float JumpTimer;

        /// <summary>
        /// The amount of knockback upon landing from a jump (default: 50)
        /// </summary>
        public float PushForce;

        /// <summary>
        /// The amount to multiply gravity forces by (acceleration due to gravity) (default: 1)
        /// </summary>
        public float Gravity;

        /// <summary>
        /// Fields not assigned here keep the language default of zero. WeaponType therefore starts
        /// at WEAPON_TYPE_NONE, and SelfRightTimeStart and SelfRightTimeFull start at 0 seconds.
        /// </summary>
        public CarProperties()
        {
            // Rotation is driven by front and rear wheel heights, so RotationControlStrength below
            // only comes into play if this is switched to ROTATION_CONTROL_TYPE_MANUAL.
            RotationControlType = ROTATION_CONTROL_TYPE_AUTO;
            DriveControlType = DRIVE_CONTROL_TYPE_NORMAL;
            // Radians per second. 20 * 60 / (2 * PI) is about 191 RPM, which the field comment
            // rounds to 190.
            MaxMotorSpeed = 20f;
            // Same magnitude as RotationControlStrength, so manual rotation and self-righting push
            // with equal force by default.
            SelfRightStrength = 50000;
            RotationControlStrength = 50000;
            // A coefficient of PI: 0.6 * PI is about 1.88 radians, or roughly 108 degrees. Past
            // that tilt the car will not self-right.
            SelfRightCutoff = 0.6f;
            // MinThrottle 0 and MaxThrottle 1 leave the full range open. The car may come to a
            // stop, and the throttle is not capped.
            MinThrottle = 0;
            MaxThrottle = 1;
            // At 25% per second, moving between MinThrottle and MaxThrottle takes 4 seconds with
            // the defaults, and the same in reverse.
            ThrottleChangeRate = 0.25f;
            WheelBrokenDistance = 1.5f;
            // Seconds until broken wheels are repaired after WheelBrokenDistance has been
            // exceeded.
            WheelBrokenResetTime = 0.5f;
            MaxHealth = 2.6f;
            HealthRegen = 0.23f;
            // JumpTimer is the time in seconds the car must stay grounded before this force can be
            // applied again.
            JumpForce = 10000f;
            JumpTimer = 2f;
            // Knockback applied on landing from a jump.
            PushForce = 50;
            // A multiplier on gravity, so 1 leaves gravity unchanged.
            Gravity = 1f;
        }
    }
}
