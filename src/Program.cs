/*
 * Creates the controller form, applies its initial settings before Application.Run shows it, then
 * runs the message loop.
 */
using System;
using System.Windows.Forms;

namespace BluStack
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            WSControllerForm form = new WSControllerForm();
            form.SetInitialSettings();
            Application.Run(form);
        }
    }
}
