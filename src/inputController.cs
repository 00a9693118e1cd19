/*
 * Declares two option sets: which axes to use and which joystick kind.
 */
using UnityEngine;

public enum AxisOptions {Both, Horizontal, Vertical}

public enum JoystickType {Fixed, Floating, Dynamic}
