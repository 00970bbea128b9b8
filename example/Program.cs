using System;
using MineRia;

namespace MineRiaExample
{
    /// <summary>
    /// Logs a line, prints the product information and paths, then shows the About dialog.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            ErrorLog.Log("Example started");
            Console.WriteLine("Product:  " + Utilities.ProductName);
            Console.WriteLine("Version:  " + Utilities.ProductVersion);
            Console.WriteLine("AppData:  " + Utilities.AppDataPath);
            Console.WriteLine("Log file: " + ErrorLog.CurrentLogFileName);

            using (FormAbout form = new FormAbout())
            {
                form.ProductName = Utilities.ProductName;
                form.ShowDialog();
            }
        }
    }
}
