/*
 * Orders ListView items for IComparer-based sorting. Column 0 is compared as a number and columns
 * 1 to 3 as text, in either direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace seltaRen
{
    class ListViewItemComparerProtokoll : IComparer
    {
        private int m_col;
        private SortOrder m_SortOrder;

        public ListViewItemComparerProtokoll()
        {
            // m_SortOrder keeps its default SortOrder.None here, so Compare returns 0 for every
            // pair.
            m_col = 0;
        }
        public ListViewItemComparerProtokoll(int column, SortOrder sortOrder)
        {
            m_col = column;
            m_SortOrder = sortOrder;
        }

        public int Compare(object x, object y)
        {
            int returnVal = 0;

            // Any other column index leaves returnVal at 0, so all items compare equal.
            switch (m_col)
            {
                case 0:
                    double xd = Convert.ToDouble(((ListViewItem)x).SubItems[m_col].Text == "" ? "0" : ((ListViewItem)x).SubItems[m_col].Text);
                    double yd = Convert.ToDouble(((ListViewItem)y).SubItems[m_col].Text == "" ? "0" : ((ListViewItem)y).SubItems[m_col].Text);
                    if (m_SortOrder == SortOrder.Ascending)
                    {
                        if (xd > yd)
                            returnVal = 1;
                        else if (xd < yd)
                            returnVal = -1;
                        else if (xd == yd)
                            returnVal = 0;
                    }
                    else if (m_SortOrder == SortOrder.Descending)
                    {
                        // The operands are swapped so that larger numbers sort first: xd=3 and
                        // yd=1 return -1.
                        if (yd > xd)
                            returnVal = 1;
                        else if (yd < xd)
                            returnVal = -1;
                        else if (xd == yd)
                            returnVal = 0;
                    }
                    break;
                case 1:
                case 2:
                case 3:

                    if (m_SortOrder == SortOrder.Ascending)
                    {
                        // String.Compare is culture-sensitive here, so the text order follows the
                        // current culture's rules.
                        returnVal = String.Compare(((ListViewItem)x).SubItems[m_col].Text, ((ListViewItem)y).SubItems[m_col].Text);
                    }
                    else if (m_SortOrder == SortOrder.Descending)
                    {
                        returnVal = String.Compare(((ListViewItem)y).SubItems[m_col].Text, ((ListViewItem)x).SubItems[m_col].Text);
                    }
                    break;
            }
            return returnVal;
        }
    }
}
