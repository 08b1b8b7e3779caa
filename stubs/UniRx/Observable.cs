// Stand-in for UniRx, which no registry here serves: the few operators the scripts and the
// client stand-in use.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx {
	public static class Observable {
		public static IObservable<T> Return<T>(T value) => new Source<T>(o => {
			o.OnNext(value);
			o.OnCompleted();
		});

		public static IObservable<T> Throw<T>(Exception error) => new Source<T>(o => o.OnError(error));

		/// <summary>Hands OnNext and OnError on to the next frame.</summary>
		public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => new Source<T>(o =>
			source.Subscribe(new Observer<T>(v => MainThread.Post(() => o.OnNext(v)), e => MainThread.Post(() => o.OnError(e)))));

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) =>
			source.Subscribe(new Observer<T>(onNext, onError));

		class Source<T> : IObservable<T> {
			readonly Action<IObserver<T>> subscribe;
			public Source(Action<IObserver<T>> subscribe) { this.subscribe = subscribe; }

			public IDisposable Subscribe(IObserver<T> observer) {
				subscribe(observer);
				// The returned handle does nothing when disposed, unlike UniRx, where disposing a
				// subscription stops further calls to its observer.
				return new Observer<T>(null, null);
			}
		}

		class Observer<T> : IObserver<T>, IDisposable {
			readonly Action<T> onNext;
			readonly Action<Exception> onError;
			public Observer(Action<T> onNext, Action<Exception> onError) { this.onNext = onNext; this.onError = onError; }
			public void OnNext(T value) => onNext(value);
			public void OnError(Exception error) => onError(error);
			public void OnCompleted() { }
			public void Dispose() { }
		}

		class MainThread : MonoBehaviour {
			static MainThread instance;
			readonly List<(float postedAt, Action action)> queue = new();

			public static void Post(Action action) {
				if (!instance) {
					instance = new GameObject("MainThreadDispatcher").AddComponent<MainThread>();
				}
				instance.queue.Add((Time.time, action));
			}

			void Update() {
				foreach (var item in queue.Where(i => i.postedAt < Time.time).ToList()) {
					queue.Remove(item);
					item.action();
				}
			}
		}
	}
}
