// Stand-in for the SimpleJSON library (namespace SimpleJSON): the static entry point JSON.Parse.
namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Same as JSONNode.Parse(text).</summary>
        public static JSONNode Parse(string text)
        {
            return JSONNode.Parse(text);
        }
    }
}
