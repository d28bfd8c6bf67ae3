public static class GenericDelegates
{
    public delegate void VoidDelegate();
}
