// Stand-in for the in-game debug console plugin (namespace Opencoding.Console): DebugConsole with its log e-mail hook.
// The console has no screen here; showing it only marks it visible, and a log e-mail that someone composes passes
// through the registered preprocessors.
using System;
using Opencoding.Shared.Utils;

namespace Opencoding.Console
{
    public class DebugConsole
    {
        static readonly DebugConsole instance = new DebugConsole();

        /// <summary>Called with each log e-mail before it is sent; false cancels the e-mail.</summary>
        public static event Func<Email, bool> CompleteLogEmailPreprocessor;

        public static DebugConsole Instance { get { return instance; } }

        bool visible;

        DebugConsole() { }

        public void ShowConsoleInstantly()
        {
            visible = true;
        }
    }
}
