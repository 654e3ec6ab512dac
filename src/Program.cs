using System;
using System.Windows.Forms;

namespace EldeTor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(true);
            Application.Run(new Form1(args));
            // Application.Run blocks until the main form closes, so this flag clears only after
            // the window is gone.
            Form1.COM_Threads_Enable = false; 
        }// end of main
    }//end of class
}//end of namespace
