using System;

namespace Format
{
    public static class Program
    {
        /// <summary>
        /// Starts the program through SingleInstanceManager, so that a second launch brings the
        /// first window forward instead.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            new SingleInstanceManager().Run(args);
        }
    }
}
