using System;
using System.Collections.Generic;
using System.Collections;

using Core.Debugging;

namespace Core
{
    namespace Localisation
    {
        /// <summary>
        /// Holds one locale's texts as nested dictionaries walked by dotted keys. Text lists sit in
        /// a flat table keyed by their full dotted path. Filled by ParseJsonData.
        /// </summary>
        public class LocalisedLanguage
        {

            #region Private Declarations

            Dictionary<string, object> m_strings;
            Dictionary<string, string[]> m_arrays = new Dictionary<string, string[]>();
            int m_version;
            string m_id;
            #endregion

            #region Public Methods

            public int Version
            {
                get
                {
                    return m_version;
                }
            }
            public Dictionary<string, object> Strings
            {
                get
                {
                    return m_strings;
                }
            }

            public Dictionary<string,string[]> Arrays
            {
                get
                {
                    return m_arrays;
                }
            }
            public string ID
            {
                get
                {
                    return m_id;
                }
            }

            // This function returns the string belonging to "key" to the caller.
            // If the key can't be found (because the key doesn't exist or because the key has not yet been
            // translated) this function will return null.
            public string GetString(string key)
            {

                string result = null;

                if (key != null)
                {

                    // m_strings stays null until ParseJsonData runs, so a lookup before that
                    // throws.
                    Dictionary<string, object> cur_subobj = m_strings;

                    string[] path = key.Split('.');
                    int n_levels = path.Length;
                    // Search the path down the dictionary hierarchy untill we reach the last element of the hierarchy
                    for (int i = 0; i < n_levels - 1; i++)
                    {
                        string curLevel = path[i];

                        if (cur_subobj.ContainsKey(curLevel))
                        {
                            // Every segment but the last must name a nested table; a string there
                            // makes this cast throw.
                            cur_subobj = (Dictionary<string, object>)cur_subobj[curLevel];
                        }
                        else
                        {
                            return null;
                        }
                    }
                    // At the last level of the hierarchy, there is either a dictionary item (in which case we don't have a result) 
                    // or the result we are looking for.

                    string lastLevel = path[n_levels-1];
                    // A key with no dot skips the loop and is looked up in the root. Lists cannot
                    // be reached here, only through Arrays.
                    if (cur_subobj.ContainsKey(lastLevel) && cur_subobj[lastLevel] is string)
                    {
                        result = (string)cur_subobj[lastLevel];
                    }

                }
                
                return result;
            }


            public void ParseJsonData(Hashtable expandData)
            {
                Hashtable textTable = expandData["text"] as Hashtable;
                // The unboxing cast needs a boxed int exactly; a boxed long or double throws.
                m_version = (int)expandData["version"];
                m_id = (string)expandData["locale"];
                // Replacing m_strings drops earlier texts but keeps m_arrays, so parsing again
                // with the same list keys makes Add throw.
                m_strings = new Dictionary<string, object>();
                // The following function will go recursively through all sub HashTables
                // to arrive at a recursive dictionary class.
                ParseRecursive(textTable, m_strings);                  
            }
            

            #endregion

            #region Private and Protected

            private void ParseRecursive(Hashtable expandData, Dictionary<string, object> dict, string fullKey = "")
            {
                foreach (DictionaryEntry node in expandData)
                {
                    string key = (string)node.Key;
                    object valueObj = node.Value;

                    if(valueObj.GetType() == typeof(string))
                    {
                        string valueStr = (string)valueObj;
                        dict.Add(key, valueStr);
                    }
                    else if(valueObj.GetType() == typeof(ArrayList))
                    {
                        ArrayList valueArr = valueObj as ArrayList;
                        string[] finalValArr = new string[valueArr.Count];

                        for(int i = 0; i < valueArr.Count; i++)
                        {
                            finalValArr[i] = (string)valueArr[i];

                        }
                        // Example: text {menu:{tips:[...]}} gives "menu.tips", and a list at the
                        // top level keeps its plain name, "tips".
                        m_arrays.Add(fullKey == string.Empty ? key : fullKey + "." + key, finalValArr);
                    }
                    else
                    {
                        Dictionary<string, object> newDict = new Dictionary<string, object>();
                        dict.Add(key, newDict);
                        string prefix = fullKey;
                        // Nested tables skip the dot on an empty prefix, so their keys read
                        // "menu.sub".
                        if (prefix != string.Empty)
                        {
                            prefix += ".";
                        }
                        ParseRecursive((Hashtable)valueObj, newDict, prefix + key);
                    }
                }
            }
            #endregion

        }
    }
 }
