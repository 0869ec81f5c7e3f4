/*
 * Holds the UI strings of one language, read from the attributes of setting elements in an XML
 * file named after the culture code in frmContainer.PathDir. Load must run before the indexer is
 * used. It writes the embedded English resource to en.xml when that file is absent. While another
 * culture is active, it keeps a separate English instance as a fallback. It replaces the static
 * Current only when the culture changes. The indexer always reads and writes Current's dictionary,
 * and SaveParams writes an instance's dictionary back to its file in the same element and
 * attribute form.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;

using System.Collections.Generic;
using System.Linq;

using fax.Ui;

namespace fax.Classes.Misc
{
    public class LanguageConstStrings
    {
        /// <summary>
        /// English instance used only as a fallback; it is null while English itself is current, or
        /// when en.xml could not be read.
        /// </summary>
        static LanguageConstStrings defaultLanguage;

        string cultureID = "";

        public static LanguageConstStrings Current { get; private set; }

        /// <summary>
        /// берет все параметры из файла
        /// </summary>
        Dictionary<string, string> parametrs;

        /// <summary>
        /// обращение к параметрам по ключу
        /// </summary>
        /// <param name="key">
        /// ключ
        /// </param>
        /// <returns>
        /// возвращает пустую строку, если не заданы данные для key
        /// </returns>
        public string this[string key]
        {
            get
            {
                // Lookup always goes through Current, not through the instance the indexer was
                // called on, so every instance sees the same strings.
                if (!Current.parametrs.ContainsKey(key) || Current.parametrs[key] == "")
                {
                    // English is consulted only for a missing or empty current entry. English
                    // values that are empty or equal to the key plus a question mark count as
                    // unset, so for key OK an English entry "OK?" gives an empty string. A current
                    // value of the key plus a question mark returns an empty string below, without
                    // trying English.
                    if ((Current.cultureID != "en") && defaultLanguage != null)
                        if (!defaultLanguage.parametrs.ContainsKey(key) || defaultLanguage.parametrs[key] == "" || defaultLanguage.parametrs[key] == key + "?")
                            return "";
                        else
                            return defaultLanguage.parametrs[key];
                    else
                        return "";
                }
                else if (Current.parametrs[key] == key + "?") return "";
                return Current.parametrs[key];
            }
            set
            {
                // Setting adds or overwrites the entry in Current's dictionary in memory only;
                // nothing reaches the file until SaveParams runs.
                if (!Current.parametrs.ContainsKey(key))
                {
                    Current.parametrs.Add(key, value);
                    return;
                }
                Current.parametrs[key] = value;
            }
        }

        /// <summary>
        /// загрузка параметров из файла
        /// </summary>
        /// <param name="cultureID">код языка</param>
        /// <returns></returns>
        public static LanguageConstStrings Load(string cultureID)
        {
            // en.xml is recreated from the embedded resource whenever it is absent, so the English
            // fallback can be loaded even before any language file has been written.
            if (!File.Exists(frmContainer.PathDir + "\\en.xml"))
                using (StreamWriter sW = new StreamWriter(frmContainer.PathDir + "\\en.xml", false))
                    sW.Write(fax.Properties.Resources.en);

            // The English fallback is built at most once while other cultures are in use; if its
            // file fails to parse it stays null, and missing entries then read as empty strings.
            if (defaultLanguage == null && cultureID != "en")
            {
                if (File.Exists(frmContainer.PathDir + "\\en.xml"))
                {
                    defaultLanguage = new LanguageConstStrings("en");
                    if (!defaultLanguage.GetParams("setting"))
                        defaultLanguage = null;
                }
            }
            else
            {
                // Switching to English drops the fallback, because Current itself then holds the
                // English strings.
                if (defaultLanguage != null && cultureID == "en")
                {
                    defaultLanguage.parametrs.Clear();
                    defaultLanguage = null;
                }
            }

            // Reloads only when the culture changes; a missing culture file gives an empty
            // Current, so every lookup falls back to English. A file that cannot be read gives
            // null and keeps the language loaded before.
            if (Current == null || Current.cultureID != cultureID)
            {
                LanguageConstStrings loaded = new LanguageConstStrings(cultureID);
                if (File.Exists(frmContainer.PathDir + "\\" + cultureID + ".xml"))
                {
                    if (!loaded.GetParams("setting"))
                        return null;
                }
                Current = loaded;
            }

            return Current;
        }

        /// <summary>
        /// Private: instances come only from Load, which sets the culture whose file GetParams
        /// reads.
        /// </summary>
        LanguageConstStrings(string cultureID)
        {
            parametrs = new Dictionary<string, string>();
            this.cultureID = cultureID;
        }
        /// <summary>
        /// Returns false on any read or XML error; entries parsed before the error stay in the
        /// dictionary.
        /// </summary>
        bool GetParams(string tag)
        {
            FileStream fStream = null;
            XmlTextReader reader = null;
            try
            {
                fStream = File.OpenRead(frmContainer.PathDir + "\\" + cultureID + ".xml");
                reader = new XmlTextReader(fStream);
                // With no resolver, external resources such as the DOCTYPE that SaveParams writes
                // are not fetched; whitespace nodes are skipped.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Only attributes of setting elements are read, each attribute being one
                        // string; a name repeated across settings keeps its last value.
                        if (tag.Equals(reader.Name) && reader.HasAttributes)
                        {

                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                parametrs[reader.Name] = reader.Value;
                            }

                            reader.MoveToElement();
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (fStream != null)
                {
                    fStream.Close();
                    fStream.Dispose();
                }
            }
            return true;
        }
        public bool SaveParams()
        {
            FileStream oFs = null;
            XmlTextWriter writer = null;

            try
            {
                // FileMode.Create truncates an existing file, so the file is rewritten from this
                // instance's dictionary alone.
                oFs = File.Open(frmContainer.PathDir + "\\" + cultureID + ".xml", FileMode.Create);

                writer = new XmlTextWriter(oFs, null);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteDocType("Options", null, null, "");
                writer.WriteStartElement("Options");
                // Each pair becomes its own setting element with one attribute, the form GetParams
                // reads back. A key that is not a valid XML name makes the writer throw, and the
                // method then returns false.
                parametrs.ToList().ForEach(kv =>
                    {
                        
                        writer.WriteStartElement("setting");
                        writer.WriteAttributeString(kv.Key, kv.Value);
                        writer.WriteEndElement();
                        writer.Flush();
                    });
                writer.WriteEndDocument();
            }
            catch
            {
                Console.WriteLine("Error write file.");
                return false;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
                if (oFs != null)
                {
                    oFs.Close();
                    oFs.Dispose();
                }

            }
            return true;
        }
    }
}
