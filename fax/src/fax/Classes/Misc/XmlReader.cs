/*
 * Reads attribute values from one XML file whose path is kept in a shared static field set by
 * Open, so every caller in the process reads whichever file was opened last. GetParam returns the
 * first matching attribute value and GetParams returns all of them. Each call opens the file,
 * scans it forward from the start and closes it, and neither method throws on a missing or
 * malformed file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace fax.Classes.Misc
{
    public static class XmlReader
    {
        public static void Open(string file)
        {
            path = file;
        }

        /// <summary>
        /// Starts empty, so a read before any Open fails to open a file and yields each method's
        /// error result.
        /// </summary>
        static string path="";

        /// <summary>
        /// Returns the value of the first attribute named attrname on any element named tag, in
        /// document order; for &lt;setting A="x"/&gt;&lt;setting A="y"/&gt; it returns x. An empty
        /// string means no match, an empty value, or any read or parse error.
        /// </summary>
        public static string GetParam(string tag, string attrname)
        {
            XmlTextReader reader = null;
            FileStream stream = null;
            try
            {
                stream = File.OpenRead(path);
                reader = new XmlTextReader(stream);
                // With no resolver set, external DTDs and entities referenced by the file are not
                // fetched.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None; // Don't preserve whitespace because the file is indented

                while (reader.Read())
                {   // Read until end of file
                    if (reader.NodeType == XmlNodeType.Element &&
                        tag.Equals(reader.Name) &&
                        reader.HasAttributes)
                    {
                                for (int j = 0; j < reader.AttributeCount; j++)
                                {
                                    reader.MoveToAttribute(j);
                                    if (reader.Name.Equals(attrname))
                                    {
                                        return reader.Value;
                                    }
                                }
                                reader.MoveToElement(); //Moves the reader back to the element node.
                    }
                }
            }
            catch
            {
                return "";
            }
            finally
            {
                if (reader != null)
                    reader.Close();

                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
            }

            return "";
        }

        /// <summary>
        /// Collects every match in document order, duplicates included. It returns an empty list
        /// when nothing matches, but null on any error, discarding values gathered before it.
        /// </summary>
        public static List<string> GetParams(string tag, string attrname)
        {
            XmlTextReader reader = null;
            FileStream stream = null;
           
            List<string> list = new List<string>();

            try
            {
                stream = File.OpenRead(path);
                reader = new XmlTextReader(stream);
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None; // Don't preserve whitespace because the file is indented

                while (reader.Read())
                {   // Read until end of file
                    if (reader.NodeType == XmlNodeType.Element &&
                        tag.Equals(reader.Name) &&
                        reader.HasAttributes)
                    {
                            for (int j = 0; j < reader.AttributeCount; j++)
                            {
                                reader.MoveToAttribute(j);
                                if (reader.Name.Equals(attrname))
                                {
                                    list.Add(reader.Value);
                                }
                            }
                            reader.MoveToElement(); //Moves the reader back to the element node.
                    }
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                if(reader != null)
                reader.Close();

                if(stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
            }
            return list;
        }

    }
}
