/*
 * Starts the program: it clears the previous run's log, builds Settings from the arguments,
 * applies the stored language as UI culture and shows the login form modally. Main wraps all of
 * this, so any exception escaping startup or the login dialog ends in one error message box.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;


namespace seltaRen
{
    public class Startup
    {
        public Startup(string[] args)
        {
        
            
            // Each start begins with a fresh log.
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\catman\catman.log"))
            {
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\catman\catman.log");
            }

            //init starting properties
            Settings settings = new Settings(args);
            // The chosen language, before the login form reads its own resources in its constructor.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(settings.m_language, true);
            Form frmLogin = new Login(null, settings);
            // Blocks until the login form closes; returning from here ends Main and the program.
            frmLogin.ShowDialog();
        }

        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Turns off the cross-thread check for all controls, so background threads can
                // touch the UI without an exception being raised.
                Control.CheckForIllegalCrossThreadCalls = false;
		Application.EnableVisualStyles();

                new Startup(args);
		        
	    }
        catch (Exception exc)
        {
            // The dialog gets the message, source and stack of the exception, plus those of one
            // inner exception when present; an unknown culture name in m_language also ends up
            // here.
            string message = "error message: " + exc.Message + "\n\nsource: " + exc.Source + " stack: " + exc.StackTrace;
            if (exc.InnerException != null)
            {
                message += "inner exception:\n\n error message: " + exc.InnerException.Message + "\n\nsource: " + exc.InnerException.Source + "\n\nstack: " + exc.InnerException.StackTrace;
            }
            MessageBox.Show("Es ist ein schwerwiegender Programmfehler aufgetreten. Bitte wenden Sie sich an helpdesk@support.example mit einem Screenshot dieser Fehlermeldung:\n\n" + message,
                "Programmfehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        }
    }
}
