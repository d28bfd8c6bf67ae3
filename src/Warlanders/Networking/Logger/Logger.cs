using System;

namespace Warlanders.Networking.Logger
{
    // Log of the networking layer: goes to the engine log with a tag
    public static class Logger
    {
        private const String TAG = "[Net] ";

        public static void Debug(String message)
        {
            UnityEngine.Debug.Log(TAG + message);
        }
    }
}
