/*
 * Starts the program by running a JoinerMain window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace TwiChaDash
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new JoinerMain());
        }
    }
}
