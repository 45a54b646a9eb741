// The host's touches: each gesture is queued as the frames of touches a finger would give.
using UnityEngine;

public static class Touches
{
    const int steps = 10;

    static Touch Finger(Vector2 position, Vector2 delta, TouchPhase phase, int taps = 1)
    {
        return new Touch { position = position, deltaPosition = delta, phase = phase, tapCount = taps };
    }

    /// <summary>COUNT taps in a row at one point; the n-th tap carries tap count n.</summary>
    public static void Tap(Vector2 p, int count)
    {
        for (int k = 1; k <= count; k++)
        {
            Input.Enqueue(Finger(p, Vector2.zero, TouchPhase.Began, k));
            Input.Enqueue(Finger(p, Vector2.zero, TouchPhase.Ended, k));
        }
    }

    /// <summary>One finger from one point to another in even steps.</summary>
    public static void Drag(Vector2 from, Vector2 to)
    {
        Input.Enqueue(Finger(from, Vector2.zero, TouchPhase.Began));
        for (int i = 1; i <= steps; i++) Input.Enqueue(Finger(from + (to - from) * (i / (float)steps), (to - from) / steps, TouchPhase.Moved));
        Input.Enqueue(Finger(to, Vector2.zero, TouchPhase.Ended));
    }

    /// <summary>Two fingers 300 pixels apart turning clockwise on the screen by deg about a point.</summary>
    public static void Twist(Vector2 centre, float deg)
    {
        Vector2[] last = null;
        for (int i = 0; i <= steps + 1; i++)
        {
            float a = -deg * Mathf.Deg2Rad * System.Math.Min(i, steps) / steps;
            Vector2 arm = new Vector2((float)System.Math.Cos(a), (float)System.Math.Sin(a)) * 150f;
            Vector2[] now = { centre - arm, centre + arm };
            TouchPhase phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
            Input.Enqueue(Finger(now[0], last == null ? Vector2.zero : now[0] - last[0], phase), Finger(now[1], last == null ? Vector2.zero : now[1] - last[1], phase));
            last = now;
        }
    }
}
