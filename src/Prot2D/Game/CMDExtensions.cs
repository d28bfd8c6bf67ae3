using System;

namespace Prot2D.Game
{
    public static class CMDExtensions
    {
        // Owner for commands whose answer only needs CMDCheck's common checks (status, 412 reload dialog)
        public static object sharedObjCMD = new object();

        private static String[] names;

        // Wire name of the command: the route of Client's requests and the socket event name
        public static String CMDToString(this CMD cmd)
        {
            if (names == null)
            {
                Array values = Enum.GetValues(typeof(CMD));
                String[] byValue = new String[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    byValue[(int)values.GetValue(i)] = values.GetValue(i).ToString();
                }
                names = byValue;
            }
            int idx = (int)cmd;
            return idx >= 0 && idx < names.Length ? names[idx] : cmd.ToString();
        }
    }
}
