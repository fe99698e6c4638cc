/*
 * Holds one static, settable parameterless callback shared program-wide; it stays null until some
 * code assigns it.
 */
using System;
using System.Windows;


namespace Format.Utility
{
    public class ActionHelper
    {
        public static Action UpdateSlider { get; set; }

    }
}
