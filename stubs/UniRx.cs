// Stand-in for UniRx, which no registry serves: the members that the scripts call, handed on to
// System.Reactive. EveryUpdate comes from the engine's frame loop, and Sample runs on game time.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        static readonly Subject<long> updates = new Subject<long>();
        static readonly HistoricalScheduler gameTime = new HistoricalScheduler();
        static long frame;

        static Observable()
        {
            Engine.update += () =>
            {
                updates.OnNext(frame++);
                gameTime.AdvanceBy(TimeSpan.FromSeconds(Time.deltaTime));
            };
        }

        public static IObservable<long> EveryUpdate() => updates;

        public static IObservable<T> Sample<T>(this IObservable<T> source, TimeSpan interval) =>
            System.Reactive.Linq.Observable.Sample(source, interval, gameTime);

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) =>
            System.Reactive.Linq.Observable.Do(source, onNext);

        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            gameObject.onDestroy += disposable.Dispose;
            return disposable;
        }
    }

    public class ReactiveProperty<T>
    {
        readonly BehaviorSubject<T> subject;

        public ReactiveProperty(T initialValue) { subject = new BehaviorSubject<T>(initialValue); }

        public T Value { get => subject.Value; set => subject.OnNext(value); }
    }
}
