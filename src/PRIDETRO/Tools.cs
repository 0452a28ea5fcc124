/*
 * Reads and writes key=value settings in a config.ini file in the process's current directory. It
 * also offers small string helpers for MD5 hex digests and UTF-8 Base64 round trips. The two
 * readers parse the whole file into a dictionary on every call, skipping section headers that
 * start with '[' and lines without '='. The writer rewrites the file in place. All members are
 * static and share only the directory path, which is captured once when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Controls;
using System.IO;
using System.Linq;
using System.Diagnostics;

namespace PRIDETRO
{
    public class Tools
    {
        /// <summary>
        /// Captured from the current directory when the class is first used, with a trailing
        /// backslash so file names can be appended directly. It can differ from ApplicationPath,
        /// which is the executable's folder.
        /// </summary>
        private static string strCommonApplicationData = Directory.GetCurrentDirectory() + "\\";

        public static string StrCommonApplicationData
        {
            get { return strCommonApplicationData; }
        }
        public static string ApplicationPath => Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

        public static string StringToMd5(string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] valueHashed = md5.ComputeHash(Encoding.UTF8.GetBytes(value));

                StringBuilder builder = new StringBuilder();
                // Each of the 16 digest bytes becomes two lowercase hex digits, for example 0x0A
                // gives "0a", so the result is always 32 characters long.
                for (int i = 0; i < valueHashed.Length; i++)
                {
                    builder.Append(valueHashed[i].ToString("x2"));
                }
                return builder.ToString();
            }

        }

        public static string stringToBase64(string value)
        {
            byte[] b = Encoding.UTF8.GetBytes(value);
            return Convert.ToBase64String(b);
        }
        public static string base64ToString(string value)
        {
            // Throws FormatException when value is not valid Base64, and reads the decoded bytes
            // as UTF-8 to mirror stringToBase64.
            byte[] b = Convert.FromBase64String(value);
            return Encoding.UTF8.GetString(b);
        }

        /// <summary>
        /// Returns null when the file or key is absent; a line without '=' is skipped, and a
        /// repeated key throws from the parsing loop.
        /// </summary>
        public static string GetConfigByKey(string key)
        {
            Dictionary<string, string> lignesConfig = new Dictionary<string, string>();
            if (File.Exists(strCommonApplicationData + "config.ini"))
            {
                string[] lignes = File.ReadAllLines(strCommonApplicationData + "config.ini");
                foreach (string ligne in lignes)
                {
                    if (!ligne.StartsWith("[") && ligne.Contains("="))
                    {
                        // Split at the first '=' only, so a value may itself contain '='.
                        string[] ss = ligne.Split(new[] { '=' }, 2);
                        lignesConfig.Add(ss[0], ss[1]);
                    }
                }
                if (lignesConfig.ContainsKey(key)) return lignesConfig[key];
            }
            return null;
        }

        /// <summary>
        /// Any failure, including a missing key, a bad hex value or a repeated key, collapses to
        /// null.
        /// </summary>
        public static long? getConfigHexaByKey(string key)
        {
            try
            {
                Dictionary<string, string> lignesConfig = new Dictionary<string, string>();
                if (File.Exists(strCommonApplicationData + "config.ini"))
                {
                    string[] lignes = File.ReadAllLines(strCommonApplicationData + "config.ini");
                    foreach (string ligne in lignes)
                    {
                        if (!ligne.StartsWith("[") && ligne.Contains("="))
                        {
                            string[] ss = ligne.Split(new[] { '=' }, 2);
                            lignesConfig.Add(ss[0], ss[1]);
                        }
                    }
                    // HexNumber accepts hex digits only, so "FF" gives 255, while "0xFF" fails to
                    // parse and the method returns null.
                    if (lignesConfig.ContainsKey(key)) return long.Parse(lignesConfig[key], System.Globalization.NumberStyles.HexNumber);
                }
            }
            catch { }

            return null;
        }

        public static void UpdateConfigByKey(string key, string value)
        {
            // Unlike the two readers, this throws when config.ini does not exist.
            List<string> lignes = File.ReadAllLines(strCommonApplicationData + "config.ini").ToList();

            // Only the first line that begins with key= is replaced; when there is none, the
            // setting is appended as the last line of the file.
            if (lignes.Any(x => x.StartsWith(key + "=")))
            {
                int indexLigne = lignes.FindIndex(x => x.StartsWith(key + "="));
                lignes[indexLigne] = key + "=" + value;
            }
            else
                lignes.Add(key + "=" + value);

            // Lines are joined again with '\n' and no trailing newline, replacing the whole file
            // content.
            File.WriteAllText(strCommonApplicationData + "config.ini", string.Join("\n", lignes));
        }
    }
}
