/*
 * Limits how often something runs (target selection, vision, timers of bars and effects):
 * isReady() answers true once a period has passed since it last answered true. A time regulator
 * counts milliseconds of game time, a frame regulator counts the calls to isReady() (one a frame
 * for the code that asks each update). A period of 0 is always ready.
 */
using UnityEngine;

public class Regulator
{
	public enum RegulatorType
	{
		REGULATOR_TIME,
		REGULATOR_FRAME
	}

	private int period;
	private RegulatorType type;

	// REGULATOR_TIME: game time (s) from which it is ready; REGULATOR_FRAME: calls left
	private float nextReadyTime;
	private int framesLeft;

	// period: milliseconds or frames; startReady: the first isReady() answers true
	public Regulator(int period, RegulatorType type, bool startReady = false) {
		this.period = period;
		this.type = type;
		if (startReady) {
			setReady();
		} else {
			reset();
		}
	}

	public bool isReady() {
		if (period <= 0) {
			return true;
		}
		if (type == RegulatorType.REGULATOR_TIME) {
			float now = Time.time;
			if (now >= nextReadyTime) {
				nextReadyTime = now + period / 1000f;
				return true;
			}
			return false;
		}
		if (--framesLeft <= 0) {
			framesLeft = period;
			return true;
		}
		return false;
	}

	// The next isReady() answers true.
	public void setReady() {
		nextReadyTime = float.MinValue;
		framesLeft = 0;
	}

	// Ready again after next milliseconds (time) or calls (frame).
	public void setNextReady(int next) {
		if (type == RegulatorType.REGULATOR_TIME) {
			nextReadyTime = Time.time + next / 1000f;
		} else {
			framesLeft = next;
		}
	}

	// Starts a whole period from now.
	public void reset() {
		setNextReady(period);
	}
}
