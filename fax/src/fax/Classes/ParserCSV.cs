/*
 * Reads a text file of fax numbers and names into a dictionary keyed by number. Ude's
 * CharsetDetector first guesses the file's encoding, which is mapped to a code page. Each line is
 * then split into a number starting at the first plus sign and a name on the other side of the
 * first separator. Problems are reported through the static ErrMessage rather than through
 * exceptions. It is never cleared, so it holds the last error from any call, and a line-level
 * error does not stop the read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Ude;

using fax.Classes.Misc;

namespace fax.Classes
{
    /// <summary>
    /// парсинг csv файла
    /// </summary>
    public static class ParserCSV
    {
        public static string ErrMessage { get; private set; } 

        static ParserCSV()
        {
            ErrMessage = "";
        }

        /// <summary>
        /// читает из файла номер и имя
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Dictionary<string,string> ReadCSV(string path)
        {
            // An empty dictionary with ErrMessage set means the file could not be read at all. An
            // empty dictionary can also come from a file in which no line passed.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (path == "" || !File.Exists(path))
            {
                ErrMessage = LanguageConstStrings.Current["ERR_FILE_NOT_FOUND"]; // "Файл не найден.";
                return dic;
            }
            int codePage = GetCodeEncoding(path);
            if (codePage == -1)
            {
                ErrMessage = LanguageConstStrings.Current["ERR_FILE_ENCODING_NOT_RECOGNIZED"]; //"Кодировка файла была не распознана.";
                return dic;
            }
            // -2 returns without setting ErrMessage, because GetCodeEncoding has already shown the
            // error.
            if (codePage == -2) return dic;
            Encoding enc = null;
            try
            {
                // GetEncoding throws when the code page is not supported; the exception message
                // becomes ErrMessage.
                enc = Encoding.GetEncoding(codePage);
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return dic;
            }
            using (StreamReader _sr = new StreamReader(path, enc))
            {
                string line;
                while ((line = _sr.ReadLine()) != null)
                {
                    KeyValuePair<string,string> p = GetKeyValuePair( line);
                    // Rejected lines come back with an empty key and are skipped; for a repeated
                    // number, the first name read is kept.
                    if (p.Key != "")
                    {
                        try
                        {
                            if(!dic.ContainsKey(p.Key)) 
                                dic.Add(p.Key, p.Value);
                        }
                        catch
                        {

                        }
                    }

                }
            }
            return dic;
        }


        /// <summary>
        /// возвращает пару номер факса и имя
        /// в csv файле пара может быть записана в любом месте
        /// </summary>
        /// <param name="line"></param>
        /// <returns>
        /// возвращает пару из номера и имени
        /// </returns>
        static KeyValuePair<string,string> GetKeyValuePair(string line)
        {
            // A line needs a plus sign and a comma or semicolon; if both separators occur, the
            // comma is used.
            if (line == "" || line.IndexOf("+")<0)
            {
                ErrMessage = LanguageConstStrings.Current["ERR_FILE_ITEM_INVALID_FORMAT"]; // "Неверный формат данных в файле.";
                return new KeyValuePair<string,string>("","");
            }
            string sep = line.IndexOf(",") > -1 ? "," : (line.IndexOf(";") > -1 ? ";" : "");
            if (sep == "")
            {
                ErrMessage = LanguageConstStrings.Current["ERR_FILE_ITEM_INVALID_FORMAT"]; //"Неверный формат данных в файле.";
                return new KeyValuePair<string, string>("", "");
            }
            string _key = line.Substring(line.IndexOf("+"));
            string _val = "";
            // Which side holds the number depends on whether the first plus comes before the first
            // separator. For "+12345678901,Ann" the number is the text up to the comma and the
            // name is the rest. For "Ann;+12345678901" the name is the text before the semicolon,
            // and the number runs from the plus to the end of the line.
            bool KeyOnRight = line.IndexOf("+") < line.IndexOf(sep);
            if (KeyOnRight)
            {
                _val = line.Remove(0, line.IndexOf(sep) + 1);
                _key = _key.Remove(line.IndexOf(sep) - line.IndexOf("+"));
            }
            else
            {
                _val = line.Remove(line.IndexOf(sep));
            }
            _key = _key.Trim();
            _val = _val.Trim();

            // Length is counted after trimming and includes the plus sign, so "+1234567" (8)
            // passes and "+123456" fails; the characters are not checked to be digits.
            if (_key.Length < 8 || _key.Length > 15)
            {
                ErrMessage = LanguageConstStrings.Current["ERR_FILE_ITEM_INVALID_FORMAT"]; //"Неверный формат данных в файле.";
                return new KeyValuePair<string, string>("", "");
            }

            return new KeyValuePair<string,string>(_key, _val);
        }

        /// <summary>
        /// определяет кодировку файла
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        static int GetCodeEncoding(string path)
        {
            // в возвращаемом значении -1 не рапознана кодировка
            // в случае объабатывемого исключения -2
            string charset = "";
            try
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    CharsetDetector cdet = new CharsetDetector();
                    // The detector is fed the whole file; a null Charset leaves charset empty,
                    // which ends in -1.
                    cdet.Feed(fs);
                    cdet.DataEnd();
                    if (cdet.Charset != null)
                    {
                        charset = cdet.Charset;
                    }
                }
            }
            catch (Exception ex)
            {
                AppUtility.DisplayError(ex.Message);
                return -2;
            }
            // Names are matched exactly, including case; any name not listed returns -1.
            switch (charset)
            {
                case "windows-1251":
                    return 1251; // кириллица
                case "windows-1252":
                    return 1252; // Западная европа и США
                case "windows-1253":
                    return 1253; // греческий
                case "windows-1255":
                    return 1255; // иврит
                case "UTF-8":
                    return 65001; // unicode utf-8
                case "UTF-16LE":
                    return 1200; //unicode little-endian
                case "UTF-16BE":
                    return 1201; // unicode big-endian
                case "UTF-32BE":
                    return 12001; //unicode big-endian
                case "UTF-32LE":
                    return 12000; // unicode little-endian
                case "gb18030":
                    return 54936; // gb18030
                case "HZ-GB-2312":
                    return 52936; // HZ-GB-2312 or HZ
                case "EUC-KR":
                    return 51949; // EUC-KR
                case "EUC-JP":
                    return 20932; // EUC-JP
                case "ISO-2022-JP":
                    return 50220; // ISO-2022-JP
                case "ISO-2022-KR":
                    return 50225; // ISO-2022-KR
                case "KOI8-R":
                    return 20866; // KOI8-R
                case "x-mac-cyrillic":
                    return 10007; // x-mac-cyrillic
                case "IBM855":
                    return 855; // IBM855
                case "IBM866":
                    return 866; // IBM866
                case "ASCII":
                    return 20127; // ASCII
                case "Big-5":
                    return 950; // Big-5
                case "ISO-8859-2":
                    return 28592; // ISO-8859-2
                case "ISO-8859-5":
                    return 28595; // ISO-8859-5
                case "ISO-8859-7":
                    return 28597; // ISO-8859-7
                case "ISO-8859-8":
                    return 28598; // ISO-8859-8

                default:
                    return -1;
            }
        }




    }
}
