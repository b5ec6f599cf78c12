namespace Elrora.Shared
{
    /// <summary>
    /// Describes the PowerTip icon (displayed below ToolTipTitle).
    /// </summary>
    public enum PowerTipIcon
    {
        /// <summary>
        /// Let PowerTips determine icon based on PowerTip mode (for example, ToolTips = None, HelpTips = XpInfo).
        /// </summary>
        Default = 0,

        /// <summary>
        /// No icon.
        /// </summary>
        None = 1,

        /// <summary>
        /// Custom icons can be added to PowerTip.PowerTip.Images property.
        /// </summary>
        Custom = 2,

        /// <summary>
        /// Windows error icon.
        /// </summary>
        Error,

        /// <summary>
        /// Windows info icon.
        /// </summary>
        Info,

        /// <summary>
        /// Windows warning icon.
        /// </summary>
        Warning,

        /// <summary>
        /// Windows validation icon.
        /// </summary>
        Validation,

        /// <summary>
        /// PowerTips "Important" icon.
        /// </summary>
        Important,

        /// <summary>
        /// PowerTips "Conflict" icon.
        /// </summary>
        Conflict,

        /// <summary>
        /// PowerTips "Reference" icon.
        /// </summary>
        Reference,

        /// <summary>
        /// PowerTips "OK" icon.
        /// </summary>
        OK,

        /// <summary>
        /// PowerTips "Checked" icon.
        /// </summary>
        Checked,

        /// <summary>
        /// PowerTips "Help" icon.
        /// </summary>
        Help,

        /// <summary>
        /// PowerTips "Denied" icon.
        /// </summary>
        Denied,

        /// <summary>
        /// Windows XP info icon.
        /// </summary>
        XpInfo,

        /// <summary>
        /// Windows XP error icon.
        /// </summary>
        XpError,

        /// <summary>
        /// Windows XP exclamation icon.
        /// </summary>
        XpExclamation
    }

}
