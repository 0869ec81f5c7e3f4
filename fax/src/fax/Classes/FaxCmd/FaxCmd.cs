/*
 * Collects recipients and files for a fax in the single FaxCmd.Current instance and passes them to
 * subscribers. The Add overloads append to lists that are created on first use. EventsGenerate
 * raises OnUpdatePanel once per file when there are no recipients, or OnAppendFax once with all of
 * them when there are. Remove clears both lists.
 */
#region

using System.Collections.Generic;

#endregion

namespace fax.Classes.FaxCmd
{
    public class FileCmd
    {
        public string App = "";
        public string AppVersion = "";
        public string File = "";

        public FileCmd(string file, string app, string appVersion)
        {
            File = file;
            App = app;
            AppVersion = appVersion;
        }
    }

    public class RecipientCmd
    {
        public string Name = "";
        public string Number = "";

        public RecipientCmd(string number, string name)
        {
            Number = number;
            Name = name;
        }
    }

    public class FaxCmd
    {
        #region Delegates and Events

        public static event UpdatePanel OnUpdatePanel;

        public static event AppendFax OnAppendFax;

        #endregion

        #region Properties

        /// <summary>
        /// Create returns the same instance each time; Remove empties it but does not reset
        /// Current.
        /// </summary>
        public static FaxCmd Current { get; private set; }
        public List<FileCmd> Files { get; private set; }
        public List<RecipientCmd> Recipients { get; private set; }

        #endregion

        #region Methods

        public static FaxCmd Create()
        {
            if (Current == null)
                Current = new FaxCmd();
            return Current;
        }

        /// <summary>
        /// Both lists are set to null, so the next Add starts new lists and EventsGenerate does
        /// nothing until a file is added.
        /// </summary>
        public void Remove()
        {
            if (Recipients != null)
            {
                Recipients.Clear();
                Recipients = null;
            }
            if (Files != null)
            {
                Files.Clear();
                Files = null;
            }
        }

        /// <summary>
        /// Appends one recipient and one file; the other overloads add to just one list, so the two
        /// lists need not line up by index.
        /// </summary>
        public void Add(string number, string name, string file, string app, string appVersion)
        {
            if (Recipients == null)
                Recipients = new List<RecipientCmd>();
            Recipients.Add(new RecipientCmd(number, name));
            if (Files == null)
                Files = new List<FileCmd>();
            Files.Add(new FileCmd(file, app, appVersion));
        }

        public void Add(string number, string name)
        {
            if (Recipients == null)
                Recipients = new List<RecipientCmd>();
            Recipients.Add(new RecipientCmd(number, name));
        }

        public void Add(string file, string app, string appVersion)
        {
            if (Files == null)
                Files = new List<FileCmd>();
            Files.Add(new FileCmd(file, app, appVersion));
        }

        /// <summary>
        /// Does nothing without files and leaves the lists as they are afterwards.
        /// </summary>
        public void EventsGenerate()
        {
            if (Files == null)
                return;
            if (Recipients == null)
            {
                Files.ForEach(item =>
                {
                    if (OnUpdatePanel != null)
                        OnUpdatePanel(item.File, item.App, item.AppVersion);
                });
                return;
            }
            // Subscribers get array copies, so later Adds do not change what they received.
            if (OnAppendFax != null)
                OnAppendFax(Recipients.ToArray(), Files.ToArray());
        }

        #endregion
    }
}
