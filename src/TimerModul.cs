/*
 * Runs one timer coroutine at a time. StartTimer waits once and raises OnTimerReached, while
 * StartStepTimer counts down in steps, storing the remaining time and raising OnTimerStepDone
 * after each step. Starting either timer stops any running one without raising OnTimerInterupted,
 * and StopTimer stops it and raises that event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TimerModul : MonoBehaviour
{
    public UnityEvent OnTimerReached;
    public UnityEvent OnTimerInterupted;
    public UnityEvent OnTimerStepDone;
    private Coroutine timerCoroutine;
    /// <summary>
    /// Remaining time of the step timer; the single-wait timer does not update it.
    /// </summary>
    public float GetCurrentTime { get; private set; }
    /// <summary>
    /// Read when StartStepTimer is called, so SetStepTime affects only later step timers.
    /// </summary>
    [SerializeField] private float DefoultStepTime = 1;
    public void StartTimer(float targetTime)
    {
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
        }
        timerCoroutine = StartCoroutine(ITimer(targetTime));
    }

    public void SetStepTime(float stepTime)
    {
        DefoultStepTime = stepTime;
    }

    public void StartStepTimer(float targetTime)
    {
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
        }
        timerCoroutine = StartCoroutine(IStepTimer(DefoultStepTime, targetTime));
    }

    IEnumerator IStepTimer(float stepTime, float targetTime)
    {
        // With a target of 2.5 and a step of 1, the remaining time goes 1.5, 0.5, -0.5: three
        // steps, ending below zero. OnTimerReached is not raised on this path.
        while (targetTime > 0)
        {
            yield return new WaitForSeconds(stepTime);
            targetTime -= stepTime;
            GetCurrentTime = targetTime;
            if (targetTime <= 0)
            {
                // The countdown is over, so a later StopTimer interrupts nothing.
                timerCoroutine = null;
            }
            if (OnTimerStepDone != null)
            {
                OnTimerStepDone.Invoke();
            }
        }
    }

    IEnumerator ITimer(float targetTime)
    {
        yield return new WaitForSeconds(targetTime); 
        // Cleared before the event, so a listener that calls StopTimer or starts a new timer sees
        // no running timer.
        timerCoroutine = null;
        if(OnTimerReached != null)
        {
            OnTimerReached.Invoke();
        }
    }

    public void StopTimer() {
        // timerCoroutine is cleared when a timer finishes or is stopped, so OnTimerInterupted is
        // raised only for a running timer.
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
            timerCoroutine = null;
            if(OnTimerInterupted != null)
            {
                OnTimerInterupted.Invoke();
            }
        }
    }
}
