/*
 * Exposes play, pause, forward and back commands over one FFME media element and keeps an IsPlay
 * flag in step with them for binding. Each command awaits the player call before it sets IsPlay.
 * Both seeks pause, seek and then play. Position updates clear IsPlay once 0.2 s or less of the
 * media remains.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using Unosquare.FFME;
using Unosquare.FFME.Common;

namespace Format.ViewModel
{
    public class VideoPlayViewModel : ViewModelBase
    {
        private MediaElement mediaElement;
        /// <summary>
        /// Starts true even before any playback has begun.
        /// </summary>
        private bool isPlay = true;
        public VideoPlayViewModel(MediaElement media)
        {
            MediaElement = media;
            // The second argument is MvvmLight's keepTargetAlive; false means the command keeps
            // only a weak reference to this instance's method.
            PlayCommand = new RelayCommand(PlayCommandExecuted,false);
            PauseCommand = new RelayCommand(PauseCommandExecuted, false);
            ForwardCommand = new RelayCommand(ForwardCommandExecuted, false);
            BackCommand = new RelayCommand(BackCommandExecuted, false);
            media.MediaStateChanged += Media_MediaStateChanged;
            media.PositionChanged += Media_PositionChanged;
        }

        private void Media_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            if(MediaElement.RemainingDuration!=null)
            {
              
                // Example: at 9.85 s of a 10 s clip, 0.15 s remains, so IsPlay turns false just
                // before the end.
                if (MediaElement.RemainingDuration.Value.TotalSeconds<=0.2)
                {
                    IsPlay = false;
                }
            }
        }

        private void Media_MediaStateChanged(object sender, MediaStateChangedEventArgs e)
        {
           
        }

        private async void ForwardCommandExecuted()
        {
            // Example: at 55 s of a 60 s clip, 65 s passes the end, so the seek goes to 60 s; at
            // 40 s it goes to 50 s. NaturalDuration.Value throws if the duration is not known.
            if (MediaElement.Position + TimeSpan.FromSeconds(10) > MediaElement.NaturalDuration.Value)
            {
                await MediaElement.Pause();
                await MediaElement.Seek(MediaElement.NaturalDuration.Value);
            }
            else
            {
                await MediaElement.Pause();
                await MediaElement.Seek(TimeSpan.FromSeconds(MediaElement.Position.TotalSeconds + 10));
            }
            // Playback resumes in both branches, even after a seek to the very end.
            await MediaElement.Play();
            IsPlay = true;
        }

        private async void BackCommandExecuted()
        {

            // Steps back 30 s: at 20 s the result is -10 s, below zero, so it seeks to 0; at 45 s
            // it seeks to 15 s.
            if ((MediaElement.Position - TimeSpan.FromSeconds(30)).TotalSeconds < 0)
            {
                await MediaElement.Pause();
                await MediaElement.Seek(TimeSpan.Zero);
            }
            else
            {
                await MediaElement.Pause();
                await MediaElement.Seek(TimeSpan.FromSeconds(MediaElement.Position.TotalSeconds - 30));
            }
            await MediaElement.Play();
            IsPlay = true;
        }

        private async void PauseCommandExecuted()
        {
            await MediaElement.Pause();
            IsPlay = false;
        }

        private async void PlayCommandExecuted()
        {

            await MediaElement.Play();
            IsPlay = true;

        }


        public MediaElement MediaElement
        {
            get
            {

                return mediaElement;
            }
            set
            {
                Set(ref mediaElement, value);
            }
        }

        /// <summary>
        /// The commands are assigned only in the constructor, so their bindings never see a new
        /// instance.
        /// </summary>
        public RelayCommand PlayCommand { get; private set; }
        public RelayCommand PauseCommand { get; private set; }
        public RelayCommand ForwardCommand { get; private set; }
        public RelayCommand BackCommand { get; private set; }

        public bool IsPlay
        {
            get => isPlay;
            set
            {
                Set(ref isPlay, value);
            }
        }

    }
}
