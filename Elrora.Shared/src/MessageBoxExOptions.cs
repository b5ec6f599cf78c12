using System;

namespace Elrora.Shared
{
    /// <summary>
    /// Values are single bits, so options combine with bitwise OR; 0x00080 is skipped,
    /// ScrollableMessage being 0x00100.
    /// </summary>
    [Flags()]
    public enum MessageBoxExOptions
    {
        /// <summary>
        /// Default options.
        /// </summary>
        None = 0,

        /// <summary>
        /// The allow remember choice option allows the user to check a check box to indicate that they
        /// do not want to see the message dialog again.
        ///
        /// Note that - for this option to work, the message id must be supplied when calling the Show methods of the
        /// MessageBoxEx class.
        /// </summary>
        AllowRememberChoice = 0x00001,

        /// <summary>
        /// Allow copy button to include a "Copy" button on the dailog.
        /// </summary>
        CopyButton = 0x00002,

        /// <summary>
        /// Allow print button to include a "Print" button on the dailog.
        /// </summary>
        PrintButton = 0x00004,

        /// <summary>
        /// Allow email button to include an "Email" button on the dailog.
        /// </summary>
        EmailButton = 0x00008,

        /// <summary>
        /// Allow help button to include a "Help" button on the dailog.
        /// </summary>
        HelpButton = 0x00010,

        /// <summary>
        /// Indicates that this message box should disregard the global disableUsageHistory
        /// flag found in this class.
        /// </summary>
        /// <see cref="AllowRememberChoice"/>
        DontUseHistory = 0x00020,

        /// <summary>
        /// Allow sound to be suppresed.
        /// </summary>
        NonCritical = 0x00040,

        /// <summary>
        /// The default setting is for no scrolling in the custom message, 
        /// in case of overflow the box gets bigger with no end. With this option, a scrollbar is added to the custom message. 
        /// </summary>
        ScrollableMessage = 0x00100,

        /// <summary>
        /// Combines the three output buttons so they can be set or tested as one group; HelpButton
        /// is not included.
        /// </summary>
        SupportButtons = CopyButton | PrintButton | EmailButton,

        /// <summary>
        /// Default equals None (0), so testing for it with a bitwise AND always gives zero.
        /// </summary>
        Default = None
    }
}
