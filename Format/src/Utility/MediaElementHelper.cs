/*
 * Adds an extension that opens a path and starts playback only when opening succeeds and the
 * player is stopped.
 */
using System;
using Unosquare.FFME;
using Unosquare.FFME.Common;

namespace Format.Utility
{
    public static class MediaElementHelper
    {

        /// <summary>
        /// This is async void, so callers cannot await it.
        /// </summary>
        public static async void PlayCommand(this MediaElement media, string path)
        {
            if (await media.Open(new Uri(path)))
            {
                if (media.MediaState == MediaPlaybackState.Stop)
                    await media.Play();

            }
        }

    }

}
