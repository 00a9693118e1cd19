/*
 * Drives one car's rigidbody. While the car is enabled and has fuel, each physics step pushes it
 * along its direction transform with the current force, updates the facing animation and burns
 * fuel. CarManager writes force, pressed and direction from player input, and this class turns
 * them into motion. It also reports a speed measured from position, gives the exit point from its
 * seats and turns collisions into health loss on CarHaracteristics. Interact passes its argument
 * to CarManager cast as a CarController, so anything else arrives as null and hides the enter
 * button.
 */
using System;
using UnityEngine;

[SelectionBase]
public class CarController : MonoBehaviour, IInteract
{
    public float car_speed; // Текущая скорость
    public float max_car_speed; // Максимальная скорость
    public float turn_speed; // Скорость поворота
    public float unity_car_speed;

    public float force; // основная сила скл
    public float force_speed; // сила разгона
    public float max_force; // максимальная сила

    public bool enable;

    [SerializeField] private float fuel_profit;

    [SerializeField] private float original_profit;

    // animation
    [SerializeField] private AnimationFloor animationController;
    [SerializeField] private CarHaracteristics carHaracteristics;
    public Rigidbody2D rb;

    public Transform sit;
    [SerializeField] private Transform[] sits;

    public Transform direction;

    public Vector2 moveDirection;
    [SerializeField] private Vector2 animVector;

    public bool pressed = false;

    private Vector3 old_position;

    private void Start()
    {
        animVector = AngleToVector(direction.eulerAngles.z);
        animationController.SetAnim(direction.eulerAngles.z);
        // Turns fuel_profit into a per-step drain: with fuel_profit 10, 10 / 0.02 = 500, so each
        // FixedUpdate burns 1 / 500 = 0.002 fuel.
        original_profit = 1 / (fuel_profit / 0.02f);
    }

    private void FixedUpdate()
    {
        if (!enable)
        {
            return;
        }
        // Speed comes from the change in position, so it also counts motion the force did not
        // cause. On the first enabled step old_position still holds its default of the origin.
        unity_car_speed = ((transform.position - old_position) / Time.deltaTime).magnitude;
        unity_car_speed = Math.Abs(unity_car_speed);
        unity_car_speed = (float)Math.Round(unity_car_speed, 2);
        old_position = transform.position;

        // Once the fuel is gone, speed is still measured but the car gets no push and its
        // animation stops updating.
        if (carHaracteristics.fuel <= 0f)
            return;

        car_speed = rb.velocity.magnitude;
        // The push scales with speed clamped to 0.1–1, so a car at rest gets a tenth of the force
        // and full force only from speed 1 upward.
        float clamp_speed = Mathf.Clamp(car_speed, 0.1f, 1f);

        if (car_speed < max_car_speed)
        {
            Vector2 dir = direction.right * force * clamp_speed;
            rb.AddForce(dir);
        }
        else
        {
            if (pressed)
                force = force >= 0 ? max_force : -max_force;
        }

        animationController.SetAnim(direction.eulerAngles.z);
        animVector = AngleToVector(direction.eulerAngles.z);
        carHaracteristics.fuel -= original_profit;
    }

    private Vector2 AngleToVector(float angle)
    {
        float y = Mathf.Sin(angle * Mathf.PI / 180);
        float x = Mathf.Cos(angle * Mathf.PI / 180);

        return new Vector2(x, y);
    }

    private Vector2 RoundVector(Vector2 vector, int digits)
    {
        return new Vector2((float)Math.Round(vector.x, digits), (float)Math.Round(vector.y, digits));
    }

    private Vector2 FloorVector(Vector2 vector)
    {
        return new Vector2((float)Math.Floor(vector.x), (float)Math.Floor(vector.y));
    }

    public void Interact(object p)
    {
        FindObjectOfType<CarManager>().AroundCar(p as CarController);
    }

    public void DisInteract()
    {
        FindObjectOfType<CarManager>().NotAroundCar();
    }

    /// <summary>
    /// Returns the position of the first active seat in sits, or (0,0) when none is active.
    /// </summary>
    public Vector2 EscapePoint()
    {
        var escape_point = Vector2.zero;
        foreach (var t in sits)
        {
            if (t.gameObject.activeSelf == true)
            {
                escape_point = t.position;
                break;
            }
        }

        return escape_point;
    }

    public bool isEnabled() => true;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        var impact_speed = collision.relativeVelocity.magnitude;
        // Impacts at a relative speed of 2 or more take the truncated speed off health, so a hit
        // at 3.7 costs 3.
        if (impact_speed >= 2)
        {
            GetComponent<CarHaracteristics>().health -= (int)impact_speed;
        }
    }
}
