/*
 * Touch areas call SendInputEvent and each InputReceived subscriber gets the press and side; with
 * none subscribed the call does nothing.
 */
using System;

// Steering input from the touch areas.
public static class InputEvents
{
    public enum InputType { LEFT, RIGHT }
    public enum PressType { DOWN, UP }

    public static event Action<PressType, InputType> InputReceived;

    public static void SendInputEvent(PressType press, InputType type) { InputReceived?.Invoke(press, type); }
}
