/*
 * Something that can copy itself. Copy(null) returns a new copy; Copy(zone) fills the given
 * object (a subclass building its own copy) and returns it.
 */
namespace Cocos2D
{
    public interface ICCCopyable
    {
        object Copy(ICCCopyable zone);
    }
}
