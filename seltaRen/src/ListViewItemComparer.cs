namespace seltaRen
{
    using System;
    using System.Collections;
    using System.Windows.Forms;

    /// <summary>
    /// Comparer Klasse für ListView um Spalten sortieren zu können
    /// </summary>
    internal class ListViewItemComparer : IComparer
    {
        /// <summary>
        /// Index of the column to sort; the switch in Compare decides how its text is read.
        /// </summary>
        private int m_col;
        /// <summary>
        /// Left at SortOrder.None by the default constructor, and then Compare returns 0 for every
        /// pair.
        /// </summary>
        private SortOrder m_SortOrder;

        /// <summary>
        /// Standard Konstruktor, setzt die Daten auf 0, 
        /// </summary>
        public ListViewItemComparer()
        {
            this.m_col = 0;
        }

        /// <summary>
        /// Komparator mit den Parametern column (den Index der zu sortierenden Spalte) und der Sortierreihenfolge
        /// </summary>
        /// <param name="column"></param>
        /// <param name="sortOrder"></param>
        public ListViewItemComparer(int column, SortOrder sortOrder)
        {
            this.m_col = column;
            this.m_SortOrder = sortOrder;
        }

        /// <summary>
        /// Vergleicht die zwei Werte x, y und gibt entsprechend je nach Sortierreihenfolge
        /// das Ergebnis zurück, was eine Spalte an eine andere Stelle setzt als sie vorher war.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            int returnVal = 0;

            // Column 0 is compared as a date, columns 1 to 4 as text and column 5 as a number. Any
            // other index returns 0, so the order is left to the sort.
            switch (m_col)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    // Descending swaps x and y instead of negating the result. A SortOrder other
                    // than Ascending or Descending leaves returnVal at 0.
                    if (this.m_SortOrder == SortOrder.Ascending)
                    {
                        returnVal = string.Compare(((ListViewItem)x).SubItems[m_col].Text, ((ListViewItem)y).SubItems[m_col].Text);
                    }
                    else if (this.m_SortOrder == SortOrder.Descending)
                    {
                        returnVal = string.Compare(((ListViewItem)y).SubItems[m_col].Text, ((ListViewItem)x).SubItems[m_col].Text);
                    }
                    break;
                case 5:
                    double val1 = Convert.ToDouble(((ListViewItem)x).SubItems[m_col].Text == "" ? "0" : ((ListViewItem)x).SubItems[m_col].Text);
                    double val2 = Convert.ToDouble(((ListViewItem)y).SubItems[m_col].Text == "" ? "0" : ((ListViewItem)y).SubItems[m_col].Text);
                   
                    if (this.m_SortOrder == SortOrder.Ascending)
                    {
                        if (val1 > val2) returnVal = 1;
                        else if (val1 < val2) returnVal = -1;
                        else if (val1 == val2) returnVal = 0;
                    }
                    else if (this.m_SortOrder == SortOrder.Descending)
                    {
                        // Operands are swapped, so a larger val1 gives -1. For example, 5 against
                        // 3 returns -1 and puts 5 first.
                        if (val2 > val1) returnVal = 1;
                        else if (val2 < val1) returnVal = -1;
                        else if (val1 == val2) returnVal = 0;
                    }
                    break;
                case 0:
                    // Parsed with the current culture's date format. An empty or unparsable cell
                    // throws here, since this branch has no empty-cell fallback.
                    DateTime date1 = Convert.ToDateTime(((ListViewItem)x).SubItems[m_col].Text);
                    DateTime date2 = Convert.ToDateTime(((ListViewItem)y).SubItems[m_col].Text);

                    if (this.m_SortOrder == SortOrder.Ascending)
                    {
                        if (date1 > date2) returnVal = 1;
                        else if (date1 < date2) returnVal = -1;
                        else if (date1 == date2) returnVal = 0;
                    }
                    else if (this.m_SortOrder == SortOrder.Descending)
                    {
                        if (date2 > date1) returnVal = 1;
                        else if (date2 < date1) returnVal = -1;
                        else if (date1 == date2) returnVal = 0;
                    }
                    break;
                default:
                    break;
            }
            return returnVal;
        }
    }
}
