namespace Elrora.Shared
{
    /// <summary>
    /// Describes the alignment of the PowerTip.
    /// </summary>
    public enum PowerTipAlignment
    {
        /// <summary>
        /// Let PowerTips determine the best alignment based on the PowerTip mode (for example, ToolTips = Above, HelpTips = BelowFar).
        /// </summary>
        Default = 0x00,

        /// <summary>
        /// Place PowerTip below the focal rectangle.
        /// </summary>
        BelowCursor = 0x100,

        /// <summary>
        /// Place PowerTip above the focal rectangle.
        /// </summary>
        AboveCursor = 0x200,

        /// <summary>
        /// Place PowerTip below the focal area, aligned at the right.
        /// </summary>
        BelowNear = 1,

        /// <summary>
        /// Place PowerTip below the focal rectangle, aligned at the left.
        /// </summary>
        BelowFar = 2,

        /// <summary>
        /// Place PowerTip to the right of the focal rectangle, aligned at the top.
        /// </summary>
        NearTop = 4,

        /// <summary>
        /// Place PowerTip to the right of the focal rectangle, aligned at the bottom.
        /// </summary>
        NearBottom = 8,

        /// <summary>
        /// Place PowerTip to the left of the focal rectangle, aligned at the top.
        /// </summary>
        FarTop = 16,

        /// <summary>
        /// Place PowerTip to the left of the focal rectangle, aligned at the bottom.
        /// </summary>
        FarBottom = 32,

        /// <summary>
        /// Place PowerTip above the focal area, aligned at the right.
        /// </summary>
        AboveNear = 64,

        /// <summary>
        /// Place PowerTip above the focal area, aligned at the left.
        /// </summary>
        AboveFar = 128,

        /// <summary>
        /// Use with X and Y properties to place PowerTip at exact pixel location.
        /// </summary>
        Absolute = 0x400
    }

}
