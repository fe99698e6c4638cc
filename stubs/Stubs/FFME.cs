// Stand-in for Unosquare.FFME, the FFmpeg media player control, which no registry here serves.
// It draws no picture and plays no sound: it keeps the player's state, reads a file's length
// through FactoryService, moves the position on a clock while "playing" and raises the player's
// events as the real control does (at the end: MediaEnded, then the change to Stop).
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using FactoryService.Util;
using Unosquare.FFME.Common;

namespace FFmpeg.AutoGen
{
    public static class FFmpegLoadMode
    {
        public const int FullFeatures = 0x7F;
    }
}

namespace Unosquare.FFME.Common
{
    public enum MediaPlaybackState
    {
        Manual,
        Play,
        Close,
        Pause,
        Stop
    }

    public class MediaOpenedEventArgs : EventArgs
    {
    }

    public class MediaLogMessageEventArgs : EventArgs
    {
    }

    public class MediaStateChangedEventArgs : EventArgs
    {
        public MediaStateChangedEventArgs(MediaPlaybackState mediaState)
        {
            MediaState = mediaState;
        }

        public MediaPlaybackState MediaState { get; }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(TimeSpan position)
        {
            Position = position;
        }

        public TimeSpan Position { get; }
    }
}

namespace Unosquare.FFME
{
    public static class Library
    {
        public static string FFmpegDirectory { get; set; }

        public static int FFmpegLoadModeFlags { get; set; }

        public static bool EnableWpfMultiThreadedVideo { get; set; }

        public static Task<bool> LoadFFmpegAsync()
        {
            // Loads nothing and always gives true, whereas FFME's own LoadFFmpegAsync loads the
            // FFmpeg libraries from FFmpegDirectory and reports whether that worked.
            return Task.FromResult(true);
        }
    }

    public class MediaElement : UserControl
    {
        private readonly DispatcherTimer clock = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private DateTime lastTick;

        public MediaElement()
        {
            clock.Tick += Clock_Tick;
        }

        public event EventHandler<MediaOpenedEventArgs> MediaOpened;
        public event EventHandler<MediaLogMessageEventArgs> MessageLogged;
        public event EventHandler<MediaStateChangedEventArgs> MediaStateChanged;
        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        public event EventHandler MediaEnded;

        public MediaPlaybackState LoadedBehavior { get; set; } = MediaPlaybackState.Manual;
        public MediaPlaybackState MediaState { get; private set; } = MediaPlaybackState.Close;
        public bool IsOpen { get; private set; }
        public Uri Source { get; private set; }
        public TimeSpan Position { get; private set; }
        public TimeSpan? NaturalDuration { get; private set; }
        public TimeSpan? RemainingDuration => NaturalDuration - Position;

        /// <summary>
        /// Opens the file; false when it is not media. Plays it at once when LoadedBehavior is Play.
        /// </summary>
        public async Task<bool> Open(Uri source)
        {
            await Close();
            var duration = await Task.Run(() =>
            {
                VideoCmdHelper.GetVideoDuration(source.LocalPath, out TimeSpan length, out _, out _);
                return length;
            });
            if (duration == TimeSpan.Zero)
            {
                return false;
            }
            Source = source;
            NaturalDuration = duration;
            Position = TimeSpan.Zero;
            IsOpen = true;
            SetState(MediaPlaybackState.Stop);
            MediaOpened?.Invoke(this, new MediaOpenedEventArgs());
            if (LoadedBehavior == MediaPlaybackState.Play)
            {
                await Play();
            }
            return true;
        }

        public Task<bool> Play()
        {
            if (IsOpen)
            {
                lastTick = DateTime.Now;
                clock.Start();
                SetState(MediaPlaybackState.Play);
            }
            return Task.FromResult(IsOpen);
        }

        public Task<bool> Pause()
        {
            clock.Stop();
            if (IsOpen)
            {
                SetState(MediaPlaybackState.Pause);
            }
            return Task.FromResult(IsOpen);
        }

        public Task<bool> Stop()
        {
            clock.Stop();
            if (IsOpen)
            {
                MoveTo(TimeSpan.Zero);
                SetState(MediaPlaybackState.Stop);
            }
            return Task.FromResult(IsOpen);
        }

        public Task<bool> Close()
        {
            clock.Stop();
            if (IsOpen)
            {
                IsOpen = false;
                Source = null;
                NaturalDuration = null;
                Position = TimeSpan.Zero;
                SetState(MediaPlaybackState.Close);
            }
            return Task.FromResult(true);
        }

        public Task<bool> Seek(TimeSpan position)
        {
            if (IsOpen)
            {
                MoveTo(position < TimeSpan.Zero ? TimeSpan.Zero : position > NaturalDuration.Value ? NaturalDuration.Value : position);
            }
            return Task.FromResult(IsOpen);
        }

        private void Clock_Tick(object sender, EventArgs e)
        {
            var now = DateTime.Now;
            var position = Position + (now - lastTick);
            lastTick = now;
            if (position < NaturalDuration.Value)
            {
                MoveTo(position);
                return;
            }
            clock.Stop();
            MoveTo(NaturalDuration.Value);
            MediaEnded?.Invoke(this, EventArgs.Empty);
            if (MediaState == MediaPlaybackState.Play)
            {
                SetState(MediaPlaybackState.Stop);
            }
        }

        private void MoveTo(TimeSpan position)
        {
            Position = position;
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(position));
        }

        private void SetState(MediaPlaybackState state)
        {
            MediaState = state;
            MediaStateChanged?.Invoke(this, new MediaStateChangedEventArgs(state));
        }
    }
}
