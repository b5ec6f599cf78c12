namespace Elrora.Shared
{
    /// <summary>
    /// Mode of intended use for PowerTip.
    /// </summary>
    public enum PowerTipMode
    {
        /// <summary>
        /// Let the PowerTip.PowerTip.DefaultPowerTip.Mode value specifiy the mode.
        /// </summary>
        Default,

        /// <summary>
        /// Tool Tip mode
        /// </summary>
        Tooltips,

        /// <summary>
        /// Help Tips mode
        /// </summary>
        HelpTips,

        /// <summary>
        /// PowerTip can be used like both Tool Tips and Help Tips (for example, Disabled = HelpTips; Enabled = None)
        /// </summary>
        Both
    }

}
