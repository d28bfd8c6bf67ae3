/*
 * Observer side: update receives the notifying IObservable and an untyped args object.
 */
using System;

public interface IObserver
{
	void update (IObservable obs, object args);
}
