namespace FormatFactory.Utility
{
    /// <summary>
    /// Tokens of the messages between the view models and the pages.
    /// </summary>
    public static class MessengerHelper
    {
        /// <summary>
        /// A conversion starts: no item may start another (bool false).
        /// </summary>
        public const string NoCanFormatModelToken = "NoCanFormatModel";
        /// <summary>
        /// The conversions ended: items may be converted again (bool true).
        /// </summary>
        public const string CanFormatModelToken = "CanFormatModel";
        /// <summary>
        /// Seconds on the joined timeline to play from, in the clip already open.
        /// </summary>
        public const string JoinListResetPlay = "JoinListResetPlay";
        /// <summary>
        /// Seconds on the joined timeline that the user moved to.
        /// </summary>
        public const string JoinListResetPause = "JoinListResetPause";
    }

    public static class RegisterTokenHelper
    {
        /// <summary>
        /// Sent when the cut page's player opens a file.
        /// </summary>
        public const string OpenNewMediaFileToken = "OpenNewMediaFile";
    }
}
