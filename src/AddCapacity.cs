/*
 * A resource building's stored amount (or capacity) changed; amount is the new value.
 */
public delegate void AddCapacity(int amount);
