/*
 * Keeps a list of blocked words, one per line of the loaded text, and masks them in strings by
 * replacing each occurrence, ignoring case, with asterisks of the same length.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Serialization;



namespace AssemblyCSharp
{
    public class FilterDirtyWordTable : DataTableBase 
    {
        public FilterDirtyWordTable()
        {

        }

        /// <summary>
        /// Static, so all instances share one list, and each Init replaces it for all of them.
        /// </summary>
        private static List<string> m_kStringList = new List<string>();

        public override void Init(string content) 
        {
            m_kStringList.Clear();
            // Lines end at \n and a trailing \r is trimmed, so both line-ending styles load the
            // same words.
            string[] lstStr = content.Split('\n');
            for (int i = 0; i < lstStr.Length; ++i)
            {
                string element = lstStr[i].TrimEnd('\r');
                m_kStringList.Add(element);
            }
        }

        public string FilterDirtyWord(string sText)
        {
            if(sText == null || sText == string.Empty)
                return string.Empty;
            // The loop stops before the last entry, so the final line is never applied; when the
            // text ends with a newline, that entry is empty.
            for(int i = 0; i < m_kStringList.Count-1; i++)
            {
               if(!sText.Contains(m_kStringList[i]))
                   continue;
		       string sConnext = string.Empty;//被替换后的字符串
			   string sElement = m_kStringList[i].ToString();
			   // For example, a three-character word becomes "***"; Regex.Escape makes the word
			   // match literally even if it contains regex symbols.
			   sConnext = new string('*',sElement.Length);
                //将被替换的字符串写成正则表达式形式
			   sText = Regex.Replace(sText, Regex.Escape(sElement),sConnext, RegexOptions.IgnoreCase);
               
            }

            return sText;
        }
       
    }
}
