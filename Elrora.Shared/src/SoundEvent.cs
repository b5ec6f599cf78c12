using System;

namespace Elrora.Shared
{
    /// <summary>
    /// Enum <paramref name="SoundEvent"/> is used to specify which sound should be used in the play sound functions.
    /// </summary>
    public enum SoundEvent
    {
        /// <summary>
        /// Zero means nothing was chosen, which differs from NoSound, an explicit request for
        /// silence.
        /// </summary>
        NotSet = 0x0000,

        /// <summary>
        /// Each value below is a separate bit, though the enum lacks the Flags attribute, so
        /// combined values print as plain numbers.
        /// </summary>
        NoSound = 0x0001,

        /// <summary>
        /// Sound will be the Windows System Asterisk Wave file
        /// </summary>
        SystemAsterisk = 0x0002,

        /// <summary>
        /// Sound will be the Windows System Exclamation Wave file
        /// </summary>
        SystemExclamation = 0x0004,

        /// <summary>
        /// Sound will be the Windows System Exit Wave file
        /// </summary>
        SystemExit = 0x0008,

        /// <summary>
        /// Sound will be the Windows System Hand Wave file
        /// </summary>
        SystemHand = 0x0010,

        /// <summary>
        /// Sound will be the Windows System Notification Wave file
        /// </summary>
        SystemNotification = 0x0020,

        /// <summary>
        /// Sound will be the Windows System Question Wave file
        /// </summary>
        SystemQuestion = 0x0040,

        /// <summary>
        /// Sound will be the Windows System Start Wave file
        /// </summary>
        SystemStart = 0x0080,

        /// <summary>
        /// Sound will be the Windows System Default Wave file
        /// </summary>
        SystemDefault = 0x0100,
    }

}
