/*
 * Static integer codes for steering modes and steering wheel types.
 */
using UnityEngine;

public class SteeringModeType{
    public static int Tilt = 0;
    public static int Wheel = 1;
}

public class ClassSteeringWheelTypes
{
    public static int Half = 0;
    public static int Full = 1;
}
