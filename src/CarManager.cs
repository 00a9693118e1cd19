/*
 * Input comes both from the keyboard and from on-screen button handlers that set boolean flags.
 * AroundCar sets current_car_controller, and NotAroundCar or leaving the car clears it. IntoTheCar
 * and LeftTheCar switch the player's components, parent and camera target and swap the button
 * sprite between enter and leave. FixedUpdate acts only while a car is set and isDriver is true.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Moves the player in and out of the car they stand next to. Each physics step while they drive it,
/// it turns held keys or on-screen buttons into changes of that car's force and heading.
/// </summary>
public class CarManager : MonoBehaviour
{
    public CameraController cameraController;
    public GameObject player;
    [SerializeField] private GameObject into_btt;

    [SerializeField] private GameObject[] enable_ui;
    [SerializeField] private GameObject[] disable_ui;

    [SerializeField] private Sprite[] into_sprites;

    [SerializeField] private CarController current_car_controller;

    [SerializeField] private CarSpeedometr carSpeedometr;
    [SerializeField] private AngryTo angryTo;

    [SerializeField] private bool isDriver = false;
    [SerializeField] private bool inCar = false;

    public Slider health_slider;
    public Slider fuel_slider;

    [SerializeField] private bool move_up;
    [SerializeField] private bool move_down;
    [SerializeField] private bool turn_left;
    [SerializeField] private bool turn_right;
    [SerializeField] private bool handbrake;

    /// <summary>
    /// The camera controller is fetched here, so IntoTheCar and LeftTheCar rely on an earlier
    /// AroundCar call. A null car hides the enter button.
    /// </summary>
    public void AroundCar(CarController carController)
    {
        cameraController = FindObjectOfType<InitComponent>().cameraController;
        into_btt.GetComponent<Image>().sprite = into_sprites[0];
        into_btt.SetActive(carController != null);
        current_car_controller = carController;
    }

    public void NotAroundCar()
    {
        into_btt.SetActive(false);
        current_car_controller = null;
    }

    /// <summary>
    /// One button both enters and leaves: when the player is already in the car, it only leaves.
    /// Entering needs current_car_controller, which AroundCar sets.
    /// </summary>
    public void IntoTheCar()
    {
        if (inCar)
        {
            LeftTheCar();
            return;
        }

        // Each entry and exit spawns an AngryTo at the car, which angers AI whose colliders enter
        // its trigger toward the player.
        Instantiate(angryTo, current_car_controller.transform.position, Quaternion.identity);
        // Only a car that is not yet enabled makes the player its driver and shows the driving UI.
        // Otherwise the player rides along without control.
        if (current_car_controller.enable == false && isDriver == false)
        {
            foreach (var t in enable_ui)
            { t.SetActive(true); }
            current_car_controller.enable = true;
            isDriver = true;
        }

        foreach (var t in disable_ui)
        { t.SetActive(false); }

        // Camera
        cameraController.target = current_car_controller.gameObject.transform;

        // Player
        player.transform.SetParent(current_car_controller.sit);
        // Hides the player's first child and turns off movement, weapons, physics and collider, so
        // the player just follows the seat transform.
        player.transform.GetChild(0).gameObject.SetActive(false);
        player.GetComponent<PlayerMove>().enabled = false;
        player.GetComponent<WeaponController>().enabled = false;
        player.GetComponent<Rigidbody2D>().isKinematic = true;
        player.GetComponent<CapsuleCollider2D>().enabled = false;

        // Button
        into_btt.GetComponent<Image>().sprite = into_sprites[1];
        inCar = true;
    }

    public void LeftTheCar()
    {
        foreach (var t in disable_ui)
        { t.SetActive(true); }
        Instantiate(angryTo, current_car_controller.transform.position, Quaternion.identity);

        if (isDriver)
        {
            foreach (var t in enable_ui)
            { t.SetActive(false); }
            // Zeroing force and disabling the car stops the pushing, but the rigidbody keeps
            // whatever velocity it has.
            current_car_controller.force = 0;
            current_car_controller.enable = false;
            isDriver = false;
        }

        // Camera
        cameraController.target = player.transform;

        // Player
        player.transform.SetParent(null);
        // When no seat is active, EscapePoint returns (0,0) and the player is placed at the
        // origin.
        player.transform.position = current_car_controller.EscapePoint();
        player.transform.GetChild(0).gameObject.SetActive(true);
        player.GetComponent<PlayerMove>().enabled = true;
        player.GetComponent<WeaponController>().enabled = true;
        player.GetComponent<Rigidbody2D>().isKinematic = false;
        player.GetComponent<CapsuleCollider2D>().enabled = true;

        // Button
        into_btt.GetComponent<Image>().sprite = into_sprites[0];
        // With the car cleared, the player must come near a car again through AroundCar before
        // re-entering.
        current_car_controller = null;

        inCar = false;
    }

    private void FixedUpdate()
    {
        if (current_car_controller == null || !isDriver) return;

        // time_speed is the speed clamped to 0–2 and scales turning and the push to change
        // direction. force_divisor is 1.05 up to speed 1.05 and 1.1 from speed 1.1, so each
        // damping step takes about 5–9% off the force.
        var time_speed = Mathf.Clamp(current_car_controller.car_speed, 0f, 2f);
        var force_divisor = Mathf.Clamp(current_car_controller.car_speed, 1.05f, 1.1f);
        // Space blocks both accelerating and reversing, so W held with Space falls through to the
        // coasting branch and then the handbrake.
        if ((move_up || Input.GetKey(KeyCode.W)) && !Input.GetKey(KeyCode.Space)) // Up
        {
            if (current_car_controller.force > 0)
            {
                current_car_controller.force += current_car_controller.force_speed;
            }
            else
            {
                // When force is zero or negative, pressing up adds force_speed times 1 to 3
                // depending on speed. At speed 2 with force_speed 5 that adds 15, so reversing
                // direction is quicker than speeding up.
                current_car_controller.force += current_car_controller.force_speed * (time_speed + 1);
            }
            current_car_controller.pressed = true;
        }
        else if ((move_down || Input.GetKey(KeyCode.S)) && !Input.GetKey(KeyCode.Space)) // Down
        {
            if (current_car_controller.force < 0)
            {
                current_car_controller.force -= current_car_controller.force_speed;
            }
            else
            {
                current_car_controller.force -= current_car_controller.force_speed * (time_speed + 1);
            }
            current_car_controller.pressed = true;
        }
        else
        {
            // Above speed 1, coasting moves force toward zero by the body's mass each step and can
            // pass zero: force 3 with mass 5 becomes -2. At or below speed 1 the force is divided
            // by force_divisor instead.
            if (current_car_controller.car_speed > 1f)
            {
                if (current_car_controller.force > 0)
                {
                    current_car_controller.force -= current_car_controller.rb.mass;
                }
                else
                {
                    current_car_controller.force += current_car_controller.rb.mass;
                }
            }
            else
            {
                current_car_controller.force /= (force_divisor);
            }
            current_car_controller.pressed = false;
        }
        // In the same step, handbrake damping comes on top of the coasting division.
        if (handbrake || Input.GetKey(KeyCode.Space))
        {
            current_car_controller.force /= force_divisor;
        }

        // Поворот
        if (turn_left || Input.GetKey(KeyCode.A))
        {
            // The turn rate scales with time_speed, so a car at speed 0 does not turn.
            current_car_controller.direction.Rotate(0, 0, current_car_controller.turn_speed * time_speed);
            // This lowers only the stored car_speed, because CarController resets car_speed from
            // the rigidbody velocity in its own FixedUpdate.
            current_car_controller.car_speed -= current_car_controller.car_speed / 4;
        }
        else if (turn_right || Input.GetKey(KeyCode.D))
        {
            current_car_controller.direction.Rotate(0, 0, -current_car_controller.turn_speed * time_speed);
            current_car_controller.car_speed -= current_car_controller.car_speed / 4;
        }

        // The speedometer is fed the position-based speed, not car_speed.
        carSpeedometr.SetSpeed(current_car_controller.unity_car_speed);
    }

    #region Button
    /// <summary>
    /// Pressing a direction button clears its opposite, while releasing one clears only its own
    /// flag. The keyboard is checked next to these flags in FixedUpdate.
    /// </summary>
    public void DOWN_MoveUp() { move_up = true; move_down = false; }
    public void DOWN_MoveDown() { move_down = true; move_up = false; }
    public void DOWN_TurnLeft() { turn_left = true; turn_right = false; }
    public void DOWN_TurnRight() { turn_right = true; turn_left = false; }
    public void DOWN_Handbrake() { handbrake = true; }

    public void UP_MoveUp() { move_up = false; }
    public void UP_MoveDown() { move_down = false; }
    public void UP_TurnLeft() { turn_left = false; }
    public void UP_TurnRight() { turn_right = false; }
    public void UP_Handbrake() { handbrake = false; }
    #endregion
}
