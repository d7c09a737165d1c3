/*
 * Turns on visual styles, then runs a patcherForm as the program's main window.
 */
using System;
using System.Windows.Forms;

namespace Patcher
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new patcherForm());
        }
    }
}
