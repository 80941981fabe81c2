/*
 * Static utilities for a Windows Forms app: a smallest-free-ID allocator, conversion of DataTable
 * and DataSet contents to and from XML strings or a file, and setup of a DataGridView bound to a
 * new DataTable. The save methods return an empty string or false when something throws, and the
 * read methods catch every exception and return nothing, so a caller learns of failure only
 * through those results or not at all. Tables built by CreateTable get their columns from the grid
 * in grid order, and AddRowsToTable can then pad or trim such a table to a fixed row count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Xml;
using System.Drawing;
namespace Colorbobox
{
    public class UCXML
    {

        #region  ID生成器方法
        /// <summary>
        /// Returns the smallest positive integer not present in ids, for example {1, 2, 4} gives 3
        /// and {1, 2, 3} gives 4.
        /// </summary>
        public static int AlloId(List<int> ids)
        {
            // Checking 1 to Count+1 is enough: Count ids cannot fill Count+1 slots, so one value
            // in this range is always free.
            for (int i = 1; i <= ids.Count + 1; i++)
            {
                if (!ids.Contains(i)) return i;
            }
            return -1;
        }
        #endregion

        #region Datatable/DataSet XML数据操作方法

        /// <summary>
        ///保存DataTable数据
        /// </summary>
        /// <param name="mTable"></param>
        /// <returns></returns>
        public static string SaveTableData(DataTable mTable)
        {
            StringBuilder XmlText = new StringBuilder();

            try
            {

                // A null table skips the write and falls through to return an empty string, the
                // same result as a failure.
                if (mTable != null)
                {
                    // WriteSchema puts the column definitions inline with the rows, so the string
                    // can later rebuild the table's structure on reading.
                    using (StringWriter XmlStreamReader = new StringWriter(XmlText))
                    {
                        //以流的方式写XML数据
                        mTable.WriteXml(XmlStreamReader, XmlWriteMode.WriteSchema);
                    }
                }
                return XmlText.ToString();
            }
            catch
            {
                return "";
            }

        }
        /// <summary>
        /// 保存DataSet数据到文件
        /// </summary>
        /// <param name="mDataSet"></param>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public static bool SaveDSetForPath(DataSet mDataSet, string strFileName)
        {
            try
            {
                if (mDataSet != null)
                {
                    // An existing file is opened with Truncate so old, possibly longer content
                    // does not remain after the new XML.
                    if (File.Exists(strFileName))
                    {
                        using (FileStream fileStream = new FileStream(strFileName, FileMode.Truncate, FileAccess.Write))
                        {
                            mDataSet.WriteXml(fileStream);
                        }
                    }
                    else
                    {
                        // This overload writes data only, without the inline schema used by
                        // SaveDataSet.
                        using (FileStream fileStream = new FileStream(strFileName, FileMode.OpenOrCreate, FileAccess.Write))
                        {
                            mDataSet.WriteXml(fileStream);
                        }
                    }
                }
                // A null DataSet also reports true even though nothing was written.
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 保存DataSet数据
        /// </summary>
        /// <param name="mDataSet"></param>
        /// <returns></returns>
        public static string SaveDataSet(DataSet mDataSet)
        {
            StringBuilder XmlText = new StringBuilder();

            try
            {

                if (mDataSet != null)
                {
                    using (StringWriter XmlStreamReader = new StringWriter(XmlText))
                    {
                        //以流的方式写XML数据
                        mDataSet.WriteXml(XmlStreamReader, XmlWriteMode.WriteSchema);
                    }
                }
                return XmlText.ToString();
            }
            catch
            {
                return "";
            }

        }

        /// <summary>
        /// 从XML文件中读取表数据
        /// </summary>
        /// <param name="mTable"></param>
        /// <param name="mXML"></param>
        public static void XMLReadToTable(DataTable mTable, string mXML)
        {
            //从XML文件中读取表数据
            try
            {
                // Existing rows are cleared first so the XML replaces the table's contents instead
                // of adding to them; an empty string leaves the table empty.
                mTable.Clear();
                if ((mTable != null) && mXML.Length > 0)
                {

                    using (StringReader xmlStreamReader = new StringReader(mXML))
                    {
                        mTable.ReadXml(xmlStreamReader);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 从XML文件中读取表数据
        /// </summary>
        /// <param name="mDataSet"></param>
        /// <param name="mXML"></param>
        public static void XMLReadToDataSet(DataSet mDataSet, string mXML)
        {
            //从XML文件中读取表数据
            try
            {
                mDataSet.Clear();
                if ((mDataSet != null) && mXML.Length > 0)
                {
                    using (StringReader xmlStreamReader = new StringReader(mXML))
                    {
                        mDataSet.ReadXml(xmlStreamReader);
                    }

                }
            }
            catch
            {
            }
        }
        #endregion

        #region Datagridview操作方法
        /// <summary>
        /// 绑定单列表格
        /// </summary>
        /// <param name="mSdDataGridView"></param>
        /// <param name="mTableName"></param>
        /// <returns></returns>
        public static DataTable CreateTable(DataGridView mSdDataGridView, string mTableName)
        {
            DataTable mTable = new DataTable(mTableName);


            for (int i = 0; i < mSdDataGridView.ColumnCount; i++)
            {
                // Columns whose header text contains "日期" become DateTime columns defaulting to
                // today's date; all others hold strings.
                if (mSdDataGridView.Columns[i].HeaderText.Contains("日期"))
                {
                    // Column names are the trimmed grid column names, so two grid columns that
                    // trim to the same name make Add throw.
                    mTable.Columns.Add(mSdDataGridView.Columns[i].Name.Trim(), typeof(DateTime));
                    mTable.Columns[mSdDataGridView.Columns[i].Name.Trim()].DefaultValue = DateTime.Now.Date;//日期设置默认值
                }
                else
                {
                    mTable.Columns.Add(mSdDataGridView.Columns[i].Name.Trim(), typeof(string));
                }
                // Binding each grid column by the same trimmed name lets the grid show the table's
                // column instead of adding a generated one.
                mSdDataGridView.Columns[i].DataPropertyName = mSdDataGridView.Columns[i].Name.Trim();
                if (mSdDataGridView.Columns[i].ReadOnly == true)  //只读列设为浅色背景
                {
                    mSdDataGridView.Columns[i].DefaultCellStyle.BackColor = Color.Azure;
                }

            }
            // The table starts with no rows; setting DataSource last binds the grid once all
            // columns exist.
            mSdDataGridView.DataSource = mTable;
            return mTable;
        }

        /// <summary>
        /// 绑定自增单列表格
        /// </summary>
        /// <param name="mSdDataGridView"></param>
        /// <param name="mTableName"></param>
        /// <returns></returns>
        public static DataTable CreateTable(DataGridView mSdDataGridView, string mTableName, int AutoIncrement)
        {
            // AutoIncrement is a column index; since columns are added in grid order, it is the
            // same index as in the grid.
            DataTable mTable = CreateTable(mSdDataGridView, mTableName);
            //指定ID列为自动递增种子，开始值为1，间隔为1
            mTable.Columns[AutoIncrement].AutoIncrement = true;
            // Seed 1 and step 1 make new rows take 1, 2, 3 and so on in this column.
            mTable.Columns[AutoIncrement].AutoIncrementSeed = 1;
            mTable.Columns[AutoIncrement].AutoIncrementStep = 1;
            mSdDataGridView.DataSource = mTable;
            return mTable;
        }

        /// <summary>
        /// Table默认行
        /// </summary>
        /// <param name="mTable"></param>
        /// <param name="mCount"></param>
        public static void AddRowsToTable(DataTable mTable, int mCount)
        {
            // A positive difference means rows must be added, otherwise surplus rows are removed
            // from the end.
            int i = mCount - mTable.Rows.Count;
            if (i > 0)
            {
                for (int j = 0; j < i; j++)
                {
                    DataRow mRow = mTable.NewRow();
                    // The first column gets the row's 1-based position, read before Add: with 2
                    // existing rows and mCount 5, the new rows get 3, 4 and 5.
                    mRow[0] = mTable.Rows.Count + 1;
                    mTable.Rows.Add(mRow);
                }
            }
            else
            {
                // Removal runs from the last row backward, so each RemoveAt index stays valid:
                // with 5 rows and mCount 3, indexes 4 and then 3 are removed.
                for (int j = mTable.Rows.Count; j > mCount; j--)
                {
                    mTable.Rows.RemoveAt(j - 1);
                }
            }
        }
        #endregion

        private static string macroIdXmlName = "ColorInfo.xml";
    }
}
