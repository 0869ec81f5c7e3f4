/*
 * Keeps user settings from Settings.xml as lists of attribute sets grouped by element name. Every
 * element that carries attributes becomes one dictionary, appended under its name, so repeated
 * elements form a list. Load reads the file once into the static Current; the methods then change
 * that in-memory map until SaveParams rewrites the whole file in the same layout. Entries in a
 * list are told apart by the attribute named like their key, so Add, Get, Edit and Remove expect
 * each dictionary under a key to carry an attribute of that name. The public methods make their
 * changes inside a lock on the map.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows.Forms;


using fax.Ui;

namespace fax.Classes.Misc
{
    public class UserConstStrings
    {
        public static UserConstStrings Current { get; private set; }

        /// <summary>
        /// The path is fixed when the type is first used, from frmContainer.PathDir at that moment.
        /// </summary>
        static string file = frmContainer.PathDir + @"\Settings.xml";

        /// <summary>
        /// берет все параметры из файла
        /// </summary>
        Dictionary<string, List<Dictionary<string, string>>> parametrs;

        /// <summary>
        /// обращение к параметрам по ключу
        /// </summary>
        /// <param name="key">
        /// ключ
        /// </param>
        /// <returns>
        /// возвращает пустой список, если не заданы данные для key
        /// </returns>
        public List<Dictionary<string, string>> this[string key]
        {
            get
            {
                // A missing key returns a new empty list that is not stored, so adding to it
                // changes nothing. An existing key returns the stored list itself, so changes to
                // that list are live.
                if (!parametrs.ContainsKey(key) || parametrs[key] == null || parametrs[key].Count == 0)
                    return new List<Dictionary<string,string>>();
                else
                    return parametrs[key];
            }
        }
        public void Add(string key, string value, Dictionary<string,string> dictionary = null)
        {
            // A supplied dictionary gets key=value only if it lacks that attribute; an existing
            // value is kept and used for matching.
            if (dictionary != null)
            {
                if (!dictionary.ContainsKey(key))
                    dictionary.Add(key, value);
                add(key, dictionary);
                return;
            }
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add(key, value);
            add(key, d);
        }
        void add(string key, Dictionary<string, string> dictionary)
        {
           
            // A new key starts a one-item list. For an existing key, entries whose key attribute
            // equals the new one are replaced: for key server holding server=a and server=b,
            // adding server=a leaves server=b followed by the new entry.
            if (!parametrs.ContainsKey(key))
            {
                lock (parametrs)
                {
                    parametrs.Add(key, new Dictionary<string, string>[] { dictionary }.ToList());
                }
            }
            else
            {
                // Throws KeyNotFoundException if the dictionary has no attribute named key; Add
                // always ensures it does. Entries without that attribute are kept.
                lock (parametrs)
                {
                    parametrs[key].RemoveAll(item => item.ContainsKey(key) && item[key] == dictionary[key]);
                    parametrs[key].Add(dictionary);
                }
            }
        }
        /// <summary>
        /// изметь значение параметра
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Edit(string key, string value,Dictionary<string,string> dictionary = null)
        {
            // Without a dictionary, a missing key is added, and an existing key has its attribute
            // set to value on every entry, so several entries end up sharing one value.
            if (dictionary == null)
            {
                if (!parametrs.ContainsKey(key))
                {
                    Dictionary<string, string> d = new Dictionary<string, string>();
                    d.Add(key,value);
                    add(key, d);
                }
                else
                {
                    lock (parametrs)
                    {
                        parametrs[key].ForEach(item => { item[key] = value; });
                    }
                }
            }
            else
            {
                // With a dictionary, the whole list under key is dropped and replaced by that
                // single dictionary.
                lock (parametrs)
                {
                    if (parametrs.ContainsKey(key))
                        parametrs.Remove(key);
                }

                if (!dictionary.ContainsKey(key))
                    dictionary.Add(key, value);

                add(key, dictionary);
            }
        }
        /// <summary>
        /// With value null a missing key returns an empty string; with a value it is stored as the
        /// default and returned.
        /// </summary>
        public string Get(string key, string value = null)
        {
            // Only the first entry's attribute is returned, and later entries are ignored; a
            // stored value wins over the default passed in.
            List<Dictionary<string, string>> _list = this[key];
            if (value == null)
            {
                if (_list.Count == 0 || !_list[0].ContainsKey(key))
                    return "";
            }
            else
            {
                if (_list.Count == 0 || !_list[0].ContainsKey(key))
                {
                    Dictionary<string, string> d = new Dictionary<string, string>();
                    d.Add(key, value);
                    add(key,d);
                    return value;
                }
            }
            return this[key][0][key];
        }
        /// <summary>
        /// удаление параметра
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value">значение параметра нужно указывать если это список параметров</param>
        public void Remove(string key, string value = "")
        {
            // Removes every entry whose key attribute equals value. The key must exist and each
            // entry checked must have that attribute; otherwise KeyNotFoundException is thrown.
            if (value != "")
            {
                lock (parametrs)
                {
                    for (int i = 0; i < parametrs[key].Count; i++)
                    {
                        if (parametrs[key][i][key] == value)
                        {
                            parametrs[key].RemoveAt(i);
                            // After a removal the scan restarts from the first entry, because the
                            // loop increment turns -1 into 0.
                            i = -1;
                        }

                    }
                }
            }
            else
            {
                // An empty value removes the whole list, and a missing key is ignored; entries
                // whose attribute is the empty string can only be removed this way.
                lock (parametrs)
                {
                    parametrs.Remove(key);
                }
                
            }
        }

        /// <summary>
        /// загрузка параметров из файла
        /// </summary>
        /// <returns></returns>
        public static UserConstStrings Load()
        {
            // The file is read only while Current is null. A failed read leaves Current null, so
            // the next Load tries again; a missing file gives an empty set.
            if (Current == null)
            {
                Current = new UserConstStrings();
                if (File.Exists(file))
                {
                    if (!Current.GetParams())
                        Current = null;
                }
            }

            return Current;
        }

        UserConstStrings()
        {
            parametrs = new Dictionary<string, List<Dictionary<string, string>>>();
        }
        /// <summary>
        /// Elements at any depth count, including the root if it has attributes; any exception
        /// returns false.
        /// </summary>
        bool GetParams()
        {
            FileStream fStream = null;
            XmlTextReader reader = null;
            try
            {
                fStream = File.OpenRead(file);
                reader = new XmlTextReader(fStream);
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.HasAttributes)
                        {
                            string key = reader.Name;
                            Dictionary<string,string> value = new Dictionary<string,string>();
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                value.Add(reader.Name, reader.Value);
                            }
                            reader.MoveToElement();
                            if (parametrs.ContainsKey(key))
                            {
                                parametrs[key].Add(value);
                            }
                            else
                            {
                                List<Dictionary<string, string>> lVal = new List<Dictionary<string, string>>();
                                lVal.Add(value);
                                parametrs.Add(key, lVal);
                            }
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
                // FileMode.Create truncates the file first, so what is written is exactly the
                // current map.
                oFs = File.Open(file, FileMode.Create);

                writer = new XmlTextWriter(oFs, null);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteDocType("Options", null, null, "");
                writer.WriteStartElement("Options");
                // Each dictionary becomes one element named after its key, with its pairs as
                // attributes, the layout GetParams reads back. Keys must be valid XML names;
                // otherwise the writer throws and false is returned.
                parametrs.ToList().ForEach(kv =>
                {
                    kv.Value.ForEach(item =>
                    {
                        writer.WriteStartElement(kv.Key);
                        for (int i = 0; i < item.Count; i++)
                        {
                            writer.WriteAttributeString(item.ElementAt(i).Key, item.ElementAt(i).Value);
                        }
                        writer.WriteEndElement();
                        writer.Flush();
                    });
                });
                writer.WriteEndDocument();
            }
            catch
            {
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
