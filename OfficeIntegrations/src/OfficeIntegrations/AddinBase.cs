/*
 * Wraps a late-bound Office application object for add-ins. The constructor opens a log named
 * after the application and records a product label for error reports. The reflection helpers then
 * read properties, set them and call methods by name, without compile-time types. Every reflective
 * call goes through one private helper, which logs any exception and returns the default of the
 * requested type, so callers must treat null or zero as a possible failure. Dispose releases the
 * COM reference and clears the fields, and the finalizer covers objects that are never disposed.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Printing;
namespace OfficeIntegrations
{
    public abstract class AddinBase : IDisposable
    {
        /// <summary>
        /// Culture passed to every reflective call; the constructor fixes it to en-US so values are
        /// converted the same way whatever the machine locale.
        /// </summary>
        protected CultureInfo ci;
        protected object app = null;
        protected object dirPath { get { return Common.FilesDirectory; } }
        protected object missing = Missing.Value;
        #region ctor
        public AddinBase(object appObj)
        {
            // invoked by derived class constructors
            app = appObj;
            // The log is created first because DetermineErrorReportType writes to it on the next
            // line.
            LogFile.Create(GetAppName(), true);
            Common.errorReportType = DetermineErrorReportType();
            ci = new CultureInfo("en-US");
        }

        /// <summary>
        /// Maps the leading digits of the Version property to a year label: for example, "14.0"
        /// gives the app name followed by " 2010". An unknown prefix gives an empty string, and so
        /// does a failed lookup, which returns null.
        /// </summary>
        private string DetermineErrorReportType()
        {
            LogFile.Log("DetermineErrorReportType..", true);
            string ver = GetProperty<string>(app, "Version");
            string record = string.Empty;
            if (ver != null)
            {
                if (ver.StartsWith("15"))
                    record = GetAppName() + " 2013";
                else if (ver.StartsWith("14"))
                    record = GetAppName() + " 2010";
                else if (ver.StartsWith("12"))
                    record = GetAppName() + " 2007";
                else if (ver.StartsWith("11"))
                    record = GetAppName() + " 2003";
                else
                    record = "";
            }
            LogFile.Log("errorReportType: " + record, true);
            return record;
        }
        /// <summary>
        /// Uses case-sensitive equality, so a name that differs from an installed printer only in
        /// case counts as not installed. An exception while enumerating printers also counts as not
        /// installed.
        /// </summary>
        protected bool IsPrinterInstalled(string printer)
        {
            try
            {
                LogFile.Log("IsPrinterInstalled(\"" + printer + "\")", true);
                foreach (string installedPrinter in PrinterSettings.InstalledPrinters)
                {
                    if (installedPrinter.Equals(printer))
                        return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        #endregion


        // Reflection - LateBinding Utilities
        #region Object Reflection

        /// <summary>
        /// set property using INVOKE_PROPERTYPUT flag
        /// </summary>
        protected void SetProperty(object target, string propertyName, object value)
        {
            Debug("Setting Property \"" + propertyName + "\" to " + (value == null ? "null" : value.ToString()));
            // The new value travels as the single element of the argument array, which is how a
            // property put receives it.
            InvokeMember<System.Object>(target, propertyName, BindingFlags.SetProperty, new object[] { value });
        }

        protected T GetProperty<T>(object target, string propertyName)
        {
            return InvokeMember<T>(target, propertyName, BindingFlags.GetProperty);
        }

        protected T InvokeMethod<T>(object target, string method, params object[] args)
        {
            return InvokeMember<T>(target, method, BindingFlags.InvokeMethod, args);
        }

        /// <summary>
        /// The target's runtime type dispatches the member and the result is cast to T. Any
        /// exception, including a null target or a failed cast, is logged and becomes default(T),
        /// so a failed call and a genuine null or zero look alike to callers.
        /// </summary>
        private T InvokeMember<T>(object target, string member, BindingFlags flag, object[] args = null)
        {
            try
            {
                return (T)target.GetType().InvokeMember(member, flag, null, target, args, ci);
            }
            catch (Exception ex)
            {
                LogExceptionInfo(ex);
                return default(T);
            }
        }
        #endregion

        private string GetAppName()
        {
            try
            {
                string name = GetProperty<string>(app, "Name");
                if (string.IsNullOrEmpty(name))
                    return "";
                // Removes every "Microsoft" from the name and prefixes "Addin", so "Microsoft X"
                // becomes "Addin X"; this string names the log and starts the error report label.
                return "Addin" + name.Replace("Microsoft", "");
            }
            catch (Exception)
            {
                return "";
            }
        }

        protected void ShowException(string err)
        {
            MessageBox.Show(err, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #region IDisposable Members
        public void Dispose()
        {
            Debug("Dispose..");
            Dispose(true);
            // Cleanup has already run, so the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// During finalization (disposing false) the COM reference is left alone. Both paths null
        /// the fields, so a repeated call skips the release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            Debug("Disposing: " + disposing.ToString());
            if (disposing && app != null)
            {
                Debug("Releasing COM Object app..");
                Marshal.ReleaseComObject(app);
            }
            app = null;
            ci = null;
        }
        #endregion



        #region destructor
        ~AddinBase()
        {
            Dispose(false);
        }
        #endregion

        #region logging
        public void LogExceptionInfo(Exception ex)
        {
            LogFile.LogException(ex);
        }

        public void Debug(string msg)
        {
            LogFile.Log(msg, true);
        }
        #endregion
    }
}
