/*
 * Observer-pattern subject: addObserver registers an IObserver, and notifyObservers signals the
 * registered observers.
 */
using System;

public interface IObservable
{
	void addObserver (IObserver observer);

	void notifyObservers ();
}
