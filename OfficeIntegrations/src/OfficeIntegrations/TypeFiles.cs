/*
 * Keeps a list of allowed file extensions read from typeFiles.xml and tests file names against it.
 * Until Load succeeds with at least one entry, every name passes. Load also repoints the shared
 * XmlReader path.
 */
using System;
using System.Collections.Generic;
using fax.Classes.Misc;
using System.IO;

namespace OfficeIntegrations
{
    public static class TypeFiles
    {
        private static List<string> listType = null;
        
        public static bool Load()
        {
            XmlReader.Open(Common.LanguageFiles + @"\typeFiles.xml");
            listType = XmlReader.GetParams("setting", "ext");
            if (listType == null) return false;
            return true;
        }

        public static bool Contains(string param)
        {
            if (listType == null || listType.Count == 0) return true;

            if (param == "" || param.IndexOf(".") == -1) return false;
            
            string extension = "";

            try
            {
                extension = Path.GetExtension(param);
            }
            catch
            {
                return false;
            }

            // GetExtension keeps the dot and List.Contains compares case-sensitively, so a.PDF
            // yields .PDF and matches only an entry written .PDF.
            return listType.Contains(extension);
        }
    }
}
