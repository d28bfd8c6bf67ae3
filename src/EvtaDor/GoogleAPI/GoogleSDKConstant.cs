/*
 * Holds the app's store package name as a compile-time constant.
 */
namespace EvtaDor.GoogleAPI
{
    public static class GoogleSDKConstant
    {
        public const string package_name = "com.evtadortech.wargrounds";
    }
}
