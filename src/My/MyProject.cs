/*
 * Runs the LagrangeToRASP form as the main window on an STA thread and holds one shared Computer
 * instance.
 */
namespace RASP.My
{
    using System;
    using System.Windows.Forms;
    using Microsoft.VisualBasic.Devices;

    internal static class MyProject
    {
        internal static readonly Computer Computer = new Computer();

        [STAThread]
        internal static void Main()
        {
            Application.Run(new LagrangeToRASP());
        }
    }
}
