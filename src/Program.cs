/*
 * Opens the auth form with the first command-line argument if there is one, else Form1.
 */
using System;
using System.Windows.Forms;

namespace MacAddressValidator
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(args.Length > 0 ? (Form)new auth(args[0]) : new Form1());
        }
    }
}
