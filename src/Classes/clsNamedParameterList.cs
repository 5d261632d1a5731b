/*
 * Reads values out of one string of name=value elements joined by a separator, such as "a=1;b=2"
 * with ";". The constructor only counts the elements. GetNamedParameter searches the raw string on
 * each call and returns an empty string when the name is absent.
 */
using System;
using System.Windows.Forms;

namespace SDKOCPrintGUI.Classes
{
    public class clsNamedParameterList
    {
        private string m_strInputList;
        private string m_strSeperator;
        private int m_iNumberOfElements;

        public clsNamedParameterList(string strInputList, string strSeperator)
        {
            this.m_strInputList = strInputList;
            this.m_strSeperator = strSeperator;
            // Every character of the separator string splits, and empty elements are counted:
            // "a=1;;b=2" gives 3.
            string[] arrElements = m_strInputList.Split(m_strSeperator.ToCharArray());
            m_iNumberOfElements = arrElements.Length;
        }

        public string GetNamedParameter(string strParameter)
        {
            string return_string = string.Empty;
            // The name must open an element and be followed by '=', so it does not match inside a
            // longer name or inside a value; the first such element wins.
            int iPosition = (m_strSeperator + m_strInputList).IndexOf(m_strSeperator + strParameter + "=");
            if (iPosition != -1)
            {
                // The search string had one separator prefixed, and the match starts at that
                // separator, so iPosition is exactly where the name begins in the unprefixed list.
                string strParameterString = m_strInputList.Substring(iPosition);
                if (strParameterString.IndexOf(m_strSeperator, 0, strParameterString.Length) != -1)
                {
                    // This cuts at the next separator, so in "a=1;b=2" a search for "b" gives
                    // "b=2", and one for "a" gives "a=1".
                    strParameterString = strParameterString.Substring(0, strParameterString.IndexOf(m_strSeperator, 0));
                }
                // A value that itself contains '=' loses its earlier part: "k=a=b" yields "b".
                string[] arrName = strParameterString.Split(new char[] {'='});
                // Takes the text after the last '='.
                return_string = arrName[arrName.Length - 1];
            }
            return return_string;
        }

        #region Properties
        public int NumberOfElements 
        { 
            get { return m_iNumberOfElements; } 
        }

        public string NamedParameterList
        {
            get {   return m_strInputList; }
        }

        #endregion Properties
    }
}
