/*
 * Drives named timers from real time. TimeKeeper, a UnitySingleton, keeps Timer objects in a
 * dictionary by key. On each Update it measures the real seconds since the previous frame and
 * passes them to Tick on every Started timer. A Timer adds that delta to its time and raises
 * OnTimeChanged about every updateRate seconds, while a Countdown subtracts the delta and raises
 * nothing. Callers register a timer under a key, then read it back through the indexer or remove
 * it.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public class TimeKeeper : UnitySingleton<TimeKeeper>
{
    Dictionary<string, Timer> time = new Dictionary<string, Timer>();

    float _realtimeAtLastUpdate = 0.0f;

    #region Static
    public static float realtimeSinceStartup
    {
        get
        {
            return Time.realtimeSinceStartup;
        }
    }
    #endregion

    protected override void OnAwake()
    {
        base.OnAwake();

        // Initialize this value here because the time may not be 0.0f when a domain reload is disabled.
        _realtimeAtLastUpdate = Time.realtimeSinceStartup;
    }

    public Timer Register<T>(string key, float from, float to) where T : Timer, new()
    {
        var timer = new T();
        // Dictionary.Add throws ArgumentException when the key is already registered, so a key
        // must be unregistered before reuse.
        time.Add(key, timer);
        timer.Start(from, to);

        return timer;
    }

    public void UnRegister(string key)
    {
        time.Remove(key);
    }

    /// <summary>
    /// Unlike the overload taking from and to, this one leaves the timer Stoped, so it is not
    /// ticked until Start is called.
    /// </summary>
    public Timer Register<T>(string key) where T : Timer, new()
    {
        var timer = new T();
        time.Add(key, timer);

        return timer;
    }

    public Timer this[string key]
    {
        // A missing key throws KeyNotFoundException, whereas UnRegister on a missing key does
        // nothing.
        get { return time[key]; }
    }

    void updateTimekeeper()
    {
        // Real time ignores Time.timeScale, so timers keep running when it is 0. Skipped timers
        // still see the baseline advance, so a paused gap is never credited to them later.
        float delta = Time.realtimeSinceStartup - _realtimeAtLastUpdate;
        _realtimeAtLastUpdate = Time.realtimeSinceStartup;

        // Handlers raised from Tick must not Register or UnRegister, since changing the dictionary
        // during this foreach throws InvalidOperationException.
        foreach (var item in time)
        {
            var timer = item.Value;

            if (timer.state == TimerStates.Started)
            {
                timer.Tick(delta);
            }
        }
    }

    void Update()
    {
        updateTimekeeper();
    }
}

public class Timer
{
    public EventHandler<TimerEventArgs> OnTimeChanged;
    public EventHandler<TimerEventArgs> OnTimeDone;

    float _time;

    float _from;
    float _to;

    float _lastUpdate;

    TimerStates _state = TimerStates.Stoped;

    public TimerStates state { get { return _state; } }

    public float updateRate = 1.0f;

    public float time
    {
        get
        {
            return _time;
        }
        set
        {
            _time = value;
        }
    }

    public Timer(float from, float to)
    {
        _from = from;
        _to = to;
    }

    public Timer()
    {
    }

    public float elapsed
    {
        get
        {
            // Example: a Countdown started from 10 to 0 reads time 7 after 3 seconds, giving
            // elapsed 3 and left 7.
            return Mathf.Abs(_time - _from);
        }
    }

    public float left
    {
        get
        {
            return Mathf.Abs(_time - _to);
        }
    }

    public void Start(float from, float to)
    {
        _from = from;
        _to = to;
        Start();
    }

    public void Start()
    {
        _time = _from;
        _state = TimerStates.Started;
    }

    public void Stop()
    {
        _state = TimerStates.Stoped;
    }

    public void Pause()
    {
        _state = TimerStates.Paused;
    }

    public void Continue()
    {
        _state = TimerStates.Started;
    }

    public virtual void Tick(float delta)
    {
        _time += delta;

        _lastUpdate += delta;

        // The counter resets to 0 instead of being reduced, so overshoot is dropped. With
        // updateRate 1 and 0.6-second ticks, the event fires on the second tick at 1.2, then again
        // two ticks later.
        if (_lastUpdate > updateRate)
        {
            _lastUpdate = 0;

            if (OnTimeChanged != null)
            {
                OnTimeChanged(this, new TimerEventArgs { left = left, elapsed = elapsed });
            }
        }
    }
}

public class Countdown : Timer
{
    public Countdown(float from, float to)
            : base(from, to)
    {
    }

    public Countdown()
    {
    }

    /// <summary>
    /// Skips the base Tick, so a Countdown never raises OnTimeChanged.
    /// </summary>
    public override void Tick(float delta)
    {
        time -= delta;
    }
}

public class TimerEventArgs : EventArgs
{
    public float elapsed;
    public float left;
}
