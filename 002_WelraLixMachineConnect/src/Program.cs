/*
 * Starts the app's message loop with Form1's shared default instance as its main window.
 */
using System;
using System.Windows.Forms;

namespace WelraLix.MachineConnect
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(Form1.Default);
        }
    }
}
