/*
 * Turns four side flags into one of sixteen display states for a wall piece. The add and remove
 * methods each set or clear one bit in wallExtension. processWallState reads the four bits and
 * picks the single state that matches that exact combination. It keeps the old state in
 * prevWallState so a caller can compare the two.
 */
using Daldevo.CompactVersion;

public class WallLogic {
    #region Enums

    public enum WallState : byte {
        normal,
        bottomExtended,
        topExtended,
        leftExtended,
        rightExtended,
        bottomTopExtended,
        leftRightExtended,
        topLeftCorner,
        topRightCorner,
        bottomLeftCorner,
        bottomRightCorner,
        middleNoTopExtended,
        middleNoLeftExtended,
        middleNoRightExtended,
        middleNoBottomExtended,
        middle
    }

    /// <summary>
    /// Each value is its own bit, so sides combine with | into one field. A wall with nothing added
    /// holds 0, which has no name here. The add methods never set the normal bit, and
    /// processWallState does not read it.
    /// </summary>
    public enum WallExtended : byte {
        normal = 2,
        topExtended = 4,
        bottomExtended = 8,
        leftExtended = 16,
        rightExtended = 32,
    }
    #endregion
    public WallExtended wallExtension;
    public WallState wallState;
    /// <summary>
    /// Holds the state from before the latest processWallState call, which is the only place that
    /// writes it.
    /// </summary>
    public WallState prevWallState;

    #region public methods

    public bool isTopExtended() {
        return isExtended(WallExtended.topExtended);
    }

    public bool isRightExtended() {
        return isExtended(WallExtended.rightExtended);
    }

    public bool isBottomExtended() {
        return isExtended(WallExtended.bottomExtended);
    }

    public bool isLeftExtended() {
        return isExtended(WallExtended.leftExtended);
    }

    public void addTopExtension() {
        wallExtension |= WallExtended.topExtended;    
    }

    public void addRightExtension() {
        wallExtension |= WallExtended.rightExtended;
    }

    public void addBottomExtension() {
        wallExtension |= WallExtended.bottomExtended;
    }

    public void addLeftExtension() {
        wallExtension |= WallExtended.leftExtended;
    }

    public void removeTopExtension() {
        // XOR runs only after the bit is found set, so removing a side that is absent leaves the
        // flags alone instead of turning that side on.
        if (isExtended(WallExtended.topExtended))
            wallExtension ^= WallExtended.topExtended;
    }

    public void removeRightExtension() {
        if (isExtended(WallExtended.rightExtended))
            wallExtension ^= WallExtended.rightExtended; 
    }

    public void removeBottomExtension() {
        if (isExtended(WallExtended.bottomExtended))
            wallExtension ^= WallExtended.bottomExtended;
    }

    public void removeLeftExtension() {
        if (isExtended(WallExtended.leftExtended))
            wallExtension ^= WallExtended.leftExtended;
    }

    /// <summary>
    /// True only when every bit of we is present. For these single-bit values it is a plain bit
    /// test: flags 40 (bottom 8 | right 32) checked for right give 40 &amp; 32 == 32.
    /// </summary>
    bool isExtended(WallExtended we) {
        return (wallExtension & we) == we;
    }

    public void processWallState() {
        bool bottomExtended = isBottomExtended();
        bool topExtended = isTopExtended();
        bool rightExtended = isRightExtended();
        bool leftExtended = isLeftExtended();

        // The sixteen tests cover every true/false mix of the four sides exactly once, so one of
        // them always holds and the chain below always assigns a state. Corners are named for the
        // sides not extended: bottom plus right gives topLeftCorner, and bottom plus left gives
        // topRightCorner.
        bool normal = (!bottomExtended && !topExtended && !leftExtended && !rightExtended);
        bool bottomExtendedState = (bottomExtended && !topExtended && !leftExtended && !rightExtended);
        bool topExtendedState = (!bottomExtended && topExtended && !leftExtended && !rightExtended);
        bool leftExtendedState = (!bottomExtended && !topExtended && leftExtended && !rightExtended);
        bool rightExtendedState = (!bottomExtended && !topExtended && !leftExtended && rightExtended);
        bool bottomTopExtendedState = (bottomExtended && topExtended && !leftExtended && !rightExtended);
        bool leftRightExtendedState = (!bottomExtended && !topExtended && leftExtended && rightExtended);
        bool topLeftCorner = (bottomExtended && !topExtended && !leftExtended && rightExtended);
        bool topRightCorner = (bottomExtended && !topExtended && leftExtended && !rightExtended);
        bool bottomLeftCorner = (!bottomExtended && topExtended && !leftExtended && rightExtended);
        bool bottomRightCorner = (!bottomExtended && topExtended && leftExtended && !rightExtended);
        bool middleNoTopExtended = (bottomExtended && !topExtended && leftExtended && rightExtended);
        bool middleNoLeftExtended = (bottomExtended && topExtended && !leftExtended && rightExtended);
        bool middleNoRightExtended = (bottomExtended && topExtended && leftExtended && !rightExtended); 
        bool middleNoBottomExtended = (!bottomExtended && topExtended && leftExtended && rightExtended);
        bool middleState = (bottomExtended && topExtended && leftExtended && rightExtended);

        prevWallState = wallState;
        // The tests exclude each other, so the order of this chain does not change the result.
        if (normal)
            wallState = WallState.normal;
        else if (middleState)
            wallState = WallState.middle;
        else if (middleNoTopExtended)
            wallState = WallState.middleNoTopExtended;
        else if (middleNoLeftExtended)
            wallState = WallState.middleNoLeftExtended;
        else if (middleNoRightExtended)
            wallState = WallState.middleNoRightExtended;
        else if (middleNoBottomExtended)
            wallState = WallState.middleNoBottomExtended;
        else if (bottomExtendedState)
            wallState = WallState.bottomExtended;
        else if (topExtendedState)
            wallState = WallState.topExtended;
        else if (leftExtendedState)
            wallState = WallState.leftExtended;
        else if (rightExtendedState)
            wallState = WallState.rightExtended;
        else if (bottomTopExtendedState)
            wallState = WallState.bottomTopExtended;
        else if (leftRightExtendedState)
            wallState = WallState.leftRightExtended;
        else if (topLeftCorner)
            wallState = WallState.topLeftCorner;
        else if (topRightCorner)
            wallState = WallState.topRightCorner;
        else if (bottomLeftCorner)
            wallState = WallState.bottomLeftCorner;
        else if (bottomRightCorner)
            wallState = WallState.bottomRightCorner;
    }

    /// <summary>
    /// Clears only the four side bits; any other bit in wallExtension is kept.
    /// </summary>
    public void removeAllExtensions() {
        removeTopExtension();
        removeRightExtension();
        removeBottomExtension();
        removeLeftExtension();
    }
    #endregion
}
