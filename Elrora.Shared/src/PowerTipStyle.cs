namespace Elrora.Shared
{
    /// <summary>
    /// Describes the visual appearance of PowerTip.
    /// </summary>
    public enum PowerTipStyle
    {
        /// <summary>
        /// Let the PowerTip.PowerTip.PowerTip.Style value specify the style.
        /// </summary>
        Default,

        /// <summary>
        /// Windows Tooltip style.
        /// </summary>
        Standard,

        /// <summary>
        /// Microsoft Office-like style.
        /// </summary>
        Office
    }

}
