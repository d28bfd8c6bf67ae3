/**
 *  Interface for save RAM object like struct, and classes with
 *  static constant size
 */

namespace Prot2D.MemStream
{
    /// <summary>
    /// Implementers write their state into a TMemoryStream, read it back from one, and check it
    /// against one through AssertState.
    /// </summary>
    public interface ITMemoryStream
    {
        //format type length
        //format name length
        void SaveState (TMemoryStream memStream);

        //format type length
        //format name length
        void RestoreState (TMemoryStream memStream);


        void AssertState (TMemoryStream memStream);
    }
}
