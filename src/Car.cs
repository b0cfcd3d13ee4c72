/*
 * Drives the player's car in 2D. On Awake it subscribes to the car-start and input events; once
 * the car starts, it moves at the saved speed. Each frame it turns by the held steer and sets the
 * body's velocity along its heading. A skid set by SetSkidding spins the body for a fixed time and
 * leaves the velocity as it was. Dead stops the car and raises the crash event once. The static
 * speed methods keep a dynamic speed in save data, stored in hundredths and clamped to the
 * settings' range.
 */
using System;
using Core.Utils;
using SkidzServerObjects;
using UnityEngine;

// The player's car: drives forward once started, steers while a side is held, skids on oil.
public class Car : MonoBehaviour
{
    private const string DYNAMIC_SPEED = "current_dynamic_speed";
    // The speed is saved as an int in hundredths.
    private const float SPEED_SCALE = 100f;
    private const float DEFAULT_SPEED = 3f;

    [SerializeField] private float m_turnSpeed = 180f;
    [SerializeField] private float m_skidTime = 0.5f;
    [SerializeField] private float m_skidTurnSpeed = 120f;

    private Rigidbody2D m_rigBod;
    private bool m_driving;
    private bool m_dead;
    private float m_speed;
    private float m_angle;
    private float m_steer;
    private float m_skidTimeLeft;

    private void Awake()
    {
        m_rigBod = GetComponent<Rigidbody2D>();
        m_angle = transform.rotation.eulerAngles.z;
        GameEvents.CarStarted += HandleCarStarted;
        InputEvents.InputReceived += HandleInput;
    }

    private void OnDestroy()
    {
        GameEvents.CarStarted -= HandleCarStarted;
        InputEvents.InputReceived -= HandleInput;
    }

    private void HandleCarStarted()
    {
        // A dead or already driving car ignores later start events, so this car raises the
        // race-started event at most once.
        if (m_driving || m_dead)
        {
            return;
        }
        m_speed = GetSpeed();
        m_driving = true;
        GameEvents.SendRaceStartedEvent();
    }

    private void HandleInput(InputEvents.PressType press, InputEvents.InputType type)
    {
        // Left gives +1, which turns counterclockwise because z rotation grows that way; right
        // gives -1.
        float dir = type == InputEvents.InputType.LEFT ? 1f : -1f;
        if (press == InputEvents.PressType.DOWN)
        {
            m_steer = dir;
        }
        else if (m_steer == dir)
        {
            // A release clears the steer only if its side is the one held, so releasing the other
            // side keeps the current steer.
            m_steer = 0f;
        }
    }

    private void Update()
    {
        if (!m_driving || m_rigBod == null)
        {
            return;
        }
        float dt = Time.deltaTime;
        if (m_skidTimeLeft > 0f)
        {
            // Skidding: the body turns on its own while the car slides on along its old heading.
            m_skidTimeLeft -= dt;
            m_angle += m_skidTurnSpeed * dt;
            transform.rotation = Quaternion.Euler(0f, 0f, m_angle);
            return;
        }
        m_angle += m_steer * m_turnSpeed * dt;
        transform.rotation = Quaternion.Euler(0f, 0f, m_angle);
        // The heading is measured from up. At 0 degrees the velocity is (0, speed); at 90 degrees
        // it is (-speed, 0), pointing left.
        float rad = m_angle * MathF.PI / 180f;
        m_rigBod.velocity = new Vector2(-MathF.Sin(rad), MathF.Cos(rad)) * m_speed;
    }

    public void SetSkidding()
    {
        m_skidTimeLeft = m_skidTime;
    }

    public void StopCar()
    {
        m_driving = false;
        m_steer = 0f;
        if (m_rigBod != null)
        {
            m_rigBod.velocity = Vector2.zero;
        }
    }

    public void Dead(bool silent)
    {
        StopCar();
        // Dead can be called more than once, but the crash event fires only on the first call.
        if (!m_dead)
        {
            m_dead = true;
            GameEvents.SendCarCrashedEvent();
        }
    }

    private static SkidzGameSettings.CarSettings GetCarSettings()
    {
        return SkidzGameSettingsManager.Instance.GetGameSettings().carSettings;
    }

    /// <summary>
    /// The saved dynamic speed (startSpeed until first changed), or startSpeed without dynamicSpeed.
    /// </summary>
    public static float GetSpeed()
    {
        SkidzGameSettings.CarSettings settings = GetCarSettings();
        if (settings == null)
        {
            return DEFAULT_SPEED;
        }
        if (!settings.dynamicSpeed)
        {
            return settings.startSpeed;
        }
        // Example: startSpeed 3.5 gives a default of 350; a saved 420 reads back as 4.2 before
        // clamping.
        int start = (int)MathF.Round(settings.startSpeed * SPEED_SCALE);
        float speed = SaveDataManager.GetInt(DYNAMIC_SPEED, start) / SPEED_SCALE;
        return Math.Clamp(speed, settings.minSpeed, settings.maxSpeed);
    }

    public static void IncrementCarSpeed(bool up)
    {
        SkidzGameSettings.CarSettings settings = GetCarSettings();
        if (settings == null || !settings.dynamicSpeed)
        {
            return;
        }
        // Starts from the already clamped current speed, adds or subtracts the step, clamps again
        // and saves the result rounded to hundredths.
        float speed = GetSpeed() + (up ? settings.incrementSpeed : -settings.decrementSpeed);
        speed = Math.Clamp(speed, settings.minSpeed, settings.maxSpeed);
        SaveDataManager.SetInt(DYNAMIC_SPEED, (int)MathF.Round(speed * SPEED_SCALE));
    }
}
