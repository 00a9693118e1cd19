/*
 * Holds a car's health, armor and fuel. Each property setter clamps the values, copies health and
 * fuel onto the sliders taken from CarManager in Awake, stops the car's controller at zero health
 * and makes the car explode once health reaches -100.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarHaracteristics : MonoBehaviour
{
    [SerializeField]
    private int current_health;

    [SerializeField]
    private int current_armor;

    [SerializeField]
    private float current_fuel;

    [SerializeField]
    private GameObject explode_prefab;

    public bool isDie;

    [SerializeField] private Slider health_slider;
    [SerializeField] private Slider fuel_slider;

    float startTime;

    private void Awake()
    {
        health_slider = FindObjectOfType<CarManager>().health_slider;
        fuel_slider = FindObjectOfType<CarManager>().fuel_slider;
    }

    public int health
    {
        get => current_health;
        set
        {
            current_health = value;
            UpdateHaracteristics();
        }
    }

    public int armor
    {
        get => current_armor;
        set
        {
            current_armor = value;
            UpdateHaracteristics();
        }
    }

    public float fuel
    {
        get => current_fuel;
        set
        {
            current_fuel = value;
            UpdateHaracteristics();
        }
    }

    private void UpdateHaracteristics()
    {
        // Fuel is clamped to 0–100 and health to -100–100, while armor is not clamped.
        current_fuel = Mathf.Clamp(current_fuel, 0, 100);
        current_health = Mathf.Clamp(current_health, -100, 100);

        health_slider.value = health;
        fuel_slider.value = fuel;

        // At zero health the car can no longer be driven, but it explodes only after further
        // damage drives health to -100.
        if (health <= 0)
        {
            GetComponent<CarController>().enable = false;
            GetComponent<CarController>().enabled = false;
        }

        if (health <= -100)
            CarDie();

        if ((int)fuel == 100)
        {
            startTime = Time.time;
        }
    }

    private void CarDie()
    {
        // isDie makes the explosion run once, because setting fuel below re-enters
        // UpdateHaracteristics, which calls CarDie again and returns here.
        if (isDie) return;

        isDie = true;
        fuel = 0;
        current_armor = current_armor / 2;
        Destroy(Instantiate(explode_prefab, transform.position, Quaternion.identity), 1);
        GetComponent<CarController>().enable = false;
        GetComponent<CarController>().enabled = false;
    }

    public void TakeDamage(int damage)
    {
        // Armor absorbs part of each hit without being used up, and a hit no bigger than the armor
        // does nothing: damage 5 against armor 8 clamps to 0.
        health -= Mathf.Clamp(damage - armor, 0, damage);
        UpdateHaracteristics();
    }
}
