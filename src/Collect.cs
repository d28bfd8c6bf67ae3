/*
 * A collector or resource building has collected amount units.
 */
public delegate void Collect(int amount);
