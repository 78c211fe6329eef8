/// <summary>
/// One boolean per input capability: mouse, multi-touch, touch pad, gyroscope, sensor.
/// </summary>
public struct InputCaps
{
	public bool HasMouse;
	public bool HasMultiTouchSensor;
	public bool HasTouchPad;
	public bool HasGyroscope;
	public bool HasMiddleMouseBotton;
	public bool HasSensor;
}
