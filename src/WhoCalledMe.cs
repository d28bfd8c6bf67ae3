/*
 * Names a method on the call stack as DeclaringType.FullName->MethodName.
 */
using System.Reflection;
using System.Diagnostics;

public class WhoCalledMe
{
    public WhoCalledMe ()
    {
    }
    /// <summary>
    /// Level 2 skips GetCaller and the method calling it, returning that method's caller.
    /// </summary>
    public static string GetCaller( int level = 2 )
    {
        MethodBase m = new StackTrace().GetFrame( level ).GetMethod();
        string methodName = m.DeclaringType.FullName;
        string methodName2 = m.Name;
        return methodName + "->" + methodName2;
    }

    public void DoSomething()
    {
        string methodName = GetCaller();
    }
}
