/*
 * Holds a parameterless, void-returning delegate type for callbacks.
 */
namespace GenericDelegates
{
    public delegate void VoidDelegate();
}
