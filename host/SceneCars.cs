using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cars' part of the scene: one drivable car with its seat and exit, the car
/// manager with the enter button, the driving UI (speedometer, health and fuel sliders), the alert
/// and explosion prefabs, a wall to drive into, and gasoline and a toolbox lying by the car.
/// Area: x -16..-6, y -14..-4.
/// </summary>
public partial class World
{
    partial void BuildCars()
    {
        // Prefab: the car's explosion.
        var explosion = Make("CarExplosion", prefabs, typeof(SpriteRenderer));
        explosion.layer = 11;
        var explosion_collider = explosion.AddComponent<CircleCollider2D>();
        explosion_collider.isTrigger = true;
        explosion_collider.radius = 3;

        // The driving UI (shown in the car) and the enter button; the move stick is the walking UI.
        var drive_ui = Ui("DriveUI", canvas, 960, 540);
        var speedometer = Ui("Speedometer", drive_ui, 1700, 150, typeof(Image), typeof(CarSpeedometr));
        var arrow = Ui("SpeedArrow", speedometer, 1700, 150, typeof(Image));
        Set(speedometer.GetComponent<CarSpeedometr>(), "arrow", arrow.transform);
        var health_slider = Ui("CarHealth", drive_ui, 1700, 300, typeof(Slider)).GetComponent<Slider>();
        health_slider.maxValue = 100;
        var fuel_slider = Ui("CarFuel", drive_ui, 1700, 260, typeof(Slider)).GetComponent<Slider>();
        fuel_slider.maxValue = 100;
        drive_ui.SetActive(false);
        var into_button = Ui("IntoCarButton", canvas, 1750, 450, typeof(Image), typeof(Button));
        into_button.SetActive(false);

        var car_manager = Make("CarManager", null, typeof(CarManager));
        var manager_script = car_manager.GetComponent<CarManager>();
        manager_script.player = player;
        manager_script.health_slider = health_slider;
        manager_script.fuel_slider = fuel_slider;
        Set(manager_script, "into_btt", into_button);
        Set(manager_script, "into_sprites", new[] { new Sprite("into car"), new Sprite("out of car") });
        Set(manager_script, "enable_ui", new[] { drive_ui });
        Set(manager_script, "disable_ui", new[] { Find("MoveStick") });
        Set(manager_script, "carSpeedometr", speedometer.GetComponent<CarSpeedometr>());
        Set(manager_script, "angryTo", angry_to.GetComponent<AngryTo>());
        into_button.GetComponent<Button>().onClick.AddListener(manager_script.IntoTheCar);

        // The car: a solid body, a larger trigger the player meets, the heading, seat and exit, and
        // the body sprite whose section follows the heading.
        var car = Make("Car", null, typeof(Rigidbody2D), typeof(CarController), typeof(CarHaracteristics));
        car.tag = "Car";
        car.layer = 10;
        car.transform.position = new Vector3(-11, -8);
        var body = car.GetComponent<Rigidbody2D>();
        body.gravityScale = 0;
        body.mass = 10;
        body.drag = 1;
        Box(car, 1.6f, 1.2f, false);
        Box(car, 3.2f, 2.8f);
        var direction = Make("Direction", car);
        var seat = Make("CarSeat", car);
        var door = Make("CarDoor", car);
        door.transform.localPosition = new Vector3(-1.1f, 0);
        var sprite = Make("CarBody", car, typeof(SpriteRenderer), typeof(Animator), typeof(AnimationFloor));
        sprite.GetComponent<SpriteRenderer>().sprite = new Sprite("car");
        var floor = sprite.GetComponent<AnimationFloor>();
        floor.anim = sprite.GetComponent<Animator>();
        Set(floor, "count", 7);
        Set(floor, "size_section", 45);
        Set(floor, "offset", 22.5f);

        var controller = car.GetComponent<CarController>();
        controller.rb = body;
        controller.direction = direction.transform;
        controller.sit = seat.transform;
        controller.max_car_speed = 8;
        controller.turn_speed = 1;
        controller.force_speed = 2;
        controller.max_force = 60;
        Set(controller, "sits", new[] { door.transform });
        Set(controller, "fuel_profit", 10f);
        Set(controller, "animationController", floor);
        Set(controller, "carHaracteristics", car.GetComponent<CarHaracteristics>());
        var haracteristics = car.GetComponent<CarHaracteristics>();
        Set(haracteristics, "current_health", 100);
        Set(haracteristics, "current_armor", 2);
        Set(haracteristics, "current_fuel", 50f);
        Set(haracteristics, "explode_prefab", explosion);
        health_slider.value = 100;
        fuel_slider.value = 50;

        var wall = Make("CarWall", null);
        wall.transform.position = new Vector3(-7, -8);
        Box(wall, 0.5f, 4, false);
    }

    /// <summary>Gasoline and a toolbox lying by the car's left side, where the car's trigger reaches.</summary>
    partial void AfterStartCars()
    {
        InventoryManager.instSpawnItem(items["gasoline"], 2, 100, 0, new Vector2(-12.3f, -8.5f));
        InventoryManager.instSpawnItem(items["toolbox"], 1, 100, 0, new Vector2(-12.3f, -8.3f));
    }
}
