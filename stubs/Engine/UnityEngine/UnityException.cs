// Stand-in for the engine's UnityEngine.UnityException: the engine's general exception type.
using System;

namespace UnityEngine
{
    [Serializable]
    public class UnityException : Exception
    {
        public UnityException() : base("A Unity Runtime error occurred!") { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }
}
