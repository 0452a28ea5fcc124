/*
 * Localizes WPF text from per-language ini files in a langues folder next to the executable, one
 * key=value file per culture code such as en_US. The two-argument constructor walks a window's
 * visual tree through FindVisualChildren. For each tagged control it replaces the Content or
 * Header with the text the private GetString finds for that Tag. The public GetString instead
 * looks up a bare key in the language stored by the one-argument constructor. Both lookups read
 * and parse the whole language file again on every call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace PRIDETRO
{
    public class Translate
    {
        Dictionary<string, string> langues;
        private string _langue = "";
        public Translate(string langue) {
            _langue = langue;
        }
        /// <summary>
        /// Builds a new dictionary from culture codes to display names on each access, and also
        /// stores it in the langues field.
        /// </summary>
        public Dictionary<string, string> Langues
        {
            get
            {
                langues = new Dictionary<string, string>();
                langues.Add("fr_FR", "Francais");
                langues.Add("en_US", "English");
                langues.Add("es_ES", "Español");
                langues.Add("pt_BR", "Português");
                langues.Add("nl_NL", "Nederlands");
                langues.Add("it_IT", "Italiano");
                langues.Add("de_DE", "Deutsch");
                return langues;
            }
        }


        /// <summary>
        /// Controls are only found once their templates have been applied, so the window should
        /// already be loaded. Any exception stops the remaining passes and is logged. This
        /// constructor does not set _langue.
        /// </summary>
        public Translate(DependencyObject form, string langue) {
            try
            {
                foreach (var v in FindVisualChildren<Label>(form))
                {
                    if (v.Tag != null)
                        v.Content = GetString(v.Tag.ToString(), langue);
                }

                foreach (var v in FindVisualChildren<Button>(form))
                {
                    if (v.Tag != null)
                        v.Content = GetString(v.Tag.ToString(), langue);
                }

                foreach (var v in FindVisualChildren<GroupBox>(form))
                {
                    if (v.Tag != null)
                        v.Header = GetString(v.Tag.ToString(), langue);
                }

                foreach (var v in FindVisualChildren<ComboBox>(form))
                {
                    // Only ComboBoxItem entries carry a tag; items bound from data are skipped.
                    foreach (ComboBoxItem cbi in v.Items.OfType<ComboBoxItem>())
                    {
                        if (cbi.Tag != null)
                            cbi.Content = GetString(cbi.Tag.ToString(), langue);
                    }
                }

                foreach (var v in FindVisualChildren<CheckBox>(form))
                {
                    if (v.Tag != null)
                        v.Content = GetString(v.Tag.ToString(), langue);
                }

                // Submenus of a found MenuItem are handled here by hand, two levels deep, because
                // submenu items live in a popup rather than in the window's visual tree.
                foreach (var v in FindVisualChildren<MenuItem>(form))
                {
                    if (v.Tag != null)
                        v.Header = GetString(v.Tag.ToString(), langue);

                    if (v.Items.Count != 0)
                    {
                        foreach (var childItem in v.Items)
                        {
                            MenuItem childMenuItem = childItem as MenuItem;
                            if (childMenuItem == null)
                                continue;

                            if (childMenuItem.Tag != null)
                                childMenuItem.Header = GetString(childMenuItem.Tag.ToString(), langue);

                            if (childMenuItem.Items.Count != 0)
                            {
                                // A Separator at this depth is skipped, as at the level above.
                                foreach (MenuItem grandChildItem in childMenuItem.Items.OfType<MenuItem>())
                                {
                                    if (grandChildItem.Tag != null)
                                        grandChildItem.Header = GetString(grandChildItem.Tag.ToString(), langue);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                TraceErreur.TracerErreur(e);
            }
        }

        private string GetString(string value, string langue)
        {
            try
            {
                // Only tags that contain both '[' and ']' are treated as keys, for example
                // "[btnClose]" looks up btnClose; any other tag is returned unchanged.
                if (value.Contains("[") && value.Contains("]"))
                {
                    value = value.Replace("[", "");
                    value = value.Replace("]", "");

                    string[] lignes = File.ReadAllLines(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + Path.DirectorySeparatorChar + "langues" + Path.DirectorySeparatorChar + langue + ".ini");
                    Dictionary<string, string> lignesConfig = new Dictionary<string, string>();
                    foreach (string ligne in lignes)
                    {
                        if (ligne != "" && !ligne.StartsWith("["))
                        {
                            // Splits at every '=', so ss[1] keeps only the text between the first
                            // and second '='. A non-empty line without '=' throws here, and so
                            // does a repeated key.
                            string[] ss = ligne.Split('=');
                            lignesConfig.Add(ss[0], ss[1]);
                        }
                    }

                    // Runs at most once. When there are any entries, the result is either the
                    // translation or "{key not found}"; only an empty file falls through to return
                    // the bare key.
                    for (; lignesConfig.Count > 0;)
                    {
                        string Value;
                        if (lignesConfig.TryGetValue(value, out Value))
                            return Value;
                        return "{" + value + " not found}";
                    }

                    return value;
                }
                else return value;
            }
            catch (Exception a)
            {
                TraceErreur.TracerErreur(a);
                // value has already been stripped of its brackets above, so a missing file or a
                // bad line yields "btnClose" rather than "[btnClose]", after the error is logged.
                return value;
            }
        }

        /// <summary>
        /// Looks up value as a bare key in the file for the language given to the one-argument
        /// constructor; an empty value is returned without reading the file.
        /// </summary>
        public string GetString(string value)
        {
            try
            {
                if (value != "")
                {
                    string[] lignes = File.ReadAllLines(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + Path.DirectorySeparatorChar + "langues" + Path.DirectorySeparatorChar + _langue + ".ini");
                    Dictionary<string, string> lignesConfig = new Dictionary<string, string>();
                    foreach (string ligne in lignes)
                    {
                        if (ligne != "" && !ligne.StartsWith("["))
                        {
                            string[] ss = ligne.Split('=');
                            lignesConfig.Add(ss[0], ss[1]);
                        }
                    }

                    // Dictionary keys are unique, so SingleOrDefault finds at most one entry; a
                    // missing key gives the default pair, whose Value is null.
                    var search = lignesConfig.SingleOrDefault(x => x.Key == value); //returns KeyValuePair<string, string>

                    return search.Value;
                }
                else return value;              
                
            }
            catch (Exception)
            {
                // Read or parse failures are not logged here; the key itself is returned instead.
                return value;
            }
        }

        /// <summary>
        /// Yields matching elements depth-first, each element before its descendants.
        /// </summary>
        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    // A ListBox's ContextMenu is not part of the visual tree, so its top-level
                    // items are yielded here, before the ListBox itself; their submenus are not
                    // searched.
                    if (child is ListBox)
                    {
                        var listBox = child as FrameworkElement;
                        if (listBox != null && listBox.ContextMenu != null)
                        {
                            foreach (object childOfChild in listBox.ContextMenu.Items)
                            {
                                if (childOfChild != null && childOfChild is T)
                                    yield return (T)childOfChild;
                            }
                        }
                    }

                    if (child != null && child is T)
                        yield return (T)child;

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                        yield return childOfChild;
                }
            }
        }
    }
}
