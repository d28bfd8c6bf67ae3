/*
 * A resource building's collector became full (true) or has room again (false).
 */
public delegate void CollectorFull(bool isFull);
