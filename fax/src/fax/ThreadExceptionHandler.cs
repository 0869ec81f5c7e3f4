/*
 * Reports an unhandled exception's message and stack trace through AppUtility, shows an extra
 * notice when the message names the System.Core 3.5 assembly, then kills the current process,
 * ignoring any failure to do so.
 */
using System;
using System.Threading;
using fax.Classes.Misc;
using System.Diagnostics;

namespace fax
{
    class ThreadExceptionHandler    {

        public void ApplicationThreadException( object sender, ThreadExceptionEventArgs e )
        {
            
            AppUtility.SendErrorMessage(e.Exception.Message + "\n\n" + e.Exception.StackTrace, "Crash DorroLorClient Win7");

            if (e.Exception.Message.IndexOf("System.Core, Version=3.5.0.0, Culture=neutral") > -1)
            {
                AppUtility.DisplayError("The problem with .NET framework was detected. Please download and run DorroLor installer to fix the problem.");    
            }
            try
            {
                Process.GetCurrentProcess().Kill(); 
            }
            catch { } 
        }
    }
}
