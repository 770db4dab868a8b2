// Stand-in for BrunoMikoski.AnimationSequencer (asset-store DOTween sequencer): Play animates nothing; it raises
// onStartEvent, then after a short stand-in duration onFinishedEvent and the given callback.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace BrunoMikoski.AnimationSequencer
{
    public class AnimationSequencerController : MonoBehaviour
    {
        const float StandInDuration = 0.5f;

        public UnityEvent onStartEvent = new UnityEvent();
        public UnityEvent onFinishedEvent = new UnityEvent();

        public void Play(Action onCompleteCallback = null)
        {
            onStartEvent?.Invoke();
            LeanTween.delayedCall(gameObject, StandInDuration, () =>
            {
                onFinishedEvent?.Invoke();
                onCompleteCallback?.Invoke();
            });
        }
    }
}
