/*
 * Shakes this transform over and over. OnEnable starts a DOTween position shake using _duration
 * and _strength. When the shake completes, a UniRx timer waits _frequency seconds and then calls
 * OnEnable again. With a duration of 0.5 and a frequency of 2, a new shake starts every 2.5
 * seconds. OnDisable kills the tween, detaches the completion handler and disposes any pending
 * timer.
 */
using System;
using Assets.Scripts.Helpers.Util;
using DG.Tweening;
using UniRx;
using UnityEngine;

public class ShakeEffect : MonoBehaviour
{
    private Tween _shakeTween;
    [SerializeField] private float _duration;
    [SerializeField] private float _strength;
    [SerializeField] private float _frequency;

    private IDisposable _shakeAnimationDisposable;

    private void OnEnable()
    {
        // Restarting stops the previous tween and its pending timer, so only one shake runs at a
        // time.
        if (_shakeTween != null)
        {
            _shakeAnimationDisposable.SafeDispose();
            _shakeTween.Kill();
        }
        
        if(transform == null)
        {
            _shakeAnimationDisposable.SafeDispose();
            return;
        }
        
        _shakeTween = transform.DOShakePosition(_duration, _strength);
        // Completion is what schedules the next cycle; without this handler the shake would play
        // once.
        _shakeTween.onComplete += OnShakeAnimationCompleted;
    }

    private void OnDisable()
    {
        if (_shakeTween != null)
        {
            _shakeAnimationDisposable.SafeDispose();
            _shakeTween.Kill();
            _shakeTween.onComplete -= OnShakeAnimationCompleted;
            _shakeTween = null;
        }

    }

    private void OnShakeAnimationCompleted()
    {
        _shakeAnimationDisposable.SafeDispose();
        // Any earlier timer is disposed before a new one is scheduled, so waits never stack.
        _shakeAnimationDisposable = Observable.Timer(TimeSpan.FromSeconds(_frequency)).Subscribe(_ =>
        {
            OnEnable();
        });
    }
}
