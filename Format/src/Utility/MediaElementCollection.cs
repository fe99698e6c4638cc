/*
 * Keeps two static FFME media elements and, when either is assigned, wires its events to view
 * models reached through App.Locator and hands the same element to the matching panel. Assignment
 * runs the wiring straight away, so App.Locator and its panels must already resolve by then. Each
 * assignment subscribes the handlers again, even for the same element.
 */
using Unosquare.FFME;
using Unosquare.FFME.Common;

namespace Format.Utility
{
    public class MediaElementCollection
    {
        static MediaElement m_CutMediaElement;
        static MediaElement m_JoinMediaElement;
        public static MediaElement CutMediaElement
        {
            get => m_CutMediaElement;    
            set
            {
                m_CutMediaElement = value;
                // A null value throws a NullReferenceException at the first event subscription,
                // because the wiring reads the field just set.
                CutOnApplicationLoaded();

            }
        }
        public static void CutOnApplicationLoaded()
        {
            CutMediaElement.MediaOpened += (s, e) =>
            {
            };

            CutMediaElement.MessageLogged += CutMediaElement_FFmpegMessageLogged;
            CutMediaElement.MediaOpened += App.Locator.ControllerPanel.MediaOpened;
            // The play list panel view model gets this same instance, so both refer to the player
            // whose events are wired above.
            App.Locator.PlayListPanel.MediaElement = CutMediaElement;

        }

        private static void CutMediaElement_FFmpegMessageLogged(object sender, Unosquare.FFME.Common.MediaLogMessageEventArgs e)
        {

        }



        public static MediaElement JoinMediaElement
        {
            get => m_JoinMediaElement;
            set
            {
                m_JoinMediaElement = value;
                // The wiring runs on every assignment, like the cut element's setter.
                JoinOnApplicationLoaded();
            }
        }


        public static void JoinOnApplicationLoaded()
        {
            JoinMediaElement.MediaOpened += (s, e) =>
            {
            };

            JoinMediaElement.MediaStateChanged += App.Locator.JoinListPanel.MediaStateChanged;
            App.Locator.JoinListPanel.JoinMediaElement = JoinMediaElement;
            // Position updates go straight to the join panel's handler, on top of the state
            // changes subscribed just above.
            JoinMediaElement.PositionChanged += App.Locator.JoinListPanel.PositionChangeAction;
            // The player raises MediaEnded before its change to Stop, so the next clip is opened
            // and selected before MediaStateChanged sees that Stop.
            JoinMediaElement.MediaEnded += (s, e) => App.Locator.JoinListPanel.NextSourceAction();

            

        }

    }

}
