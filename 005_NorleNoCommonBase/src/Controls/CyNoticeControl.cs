/*
 * Detail-view list of status messages, one row each. AddRange stores each message in its row's
 * Tag, and Remove uses that Tag to find the message's rows.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Lists notices (status messages): one line each with level, id and summary.
    /// </summary>
    public class CyNoticeControl : ListView
    {
        public CyNoticeControl()
        {
            View = View.Details;
            FullRowSelect = true;
            Columns.Add("Level", 80);
            Columns.Add("Id", 100);
            Columns.Add("Summary", 400);
        }

        public void AddRange(IEnumerable<CyStsMsg> msgs)
        {
            // BeginUpdate and EndUpdate stop the list from redrawing after every added row.
            BeginUpdate();
            foreach (CyStsMsg msg in msgs)
            {
                ListViewItem item = new ListViewItem(new string[] { msg.MsgLevel.ToString(), msg.MsgIdDisplayString, msg.MsgSummary });
                item.Tag = msg;
                Items.Add(item);
            }
            EndUpdate();
        }

        public void Remove(CyStsMsg msg)
        {
            // The loop runs backwards so that RemoveAt does not shift rows that have not been
            // checked yet. Every row holding the message is removed, matched by reference.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                if (Items[i].Tag == msg)
                {
                    Items.RemoveAt(i);
                }
            }
        }
    }
}
