/*
 * Runs manual timing and memory comparisons between CyTableView and the WinForms DataGridView,
 * using 20 columns per grid. Each test builds one grid of each kind in turn and reports through
 * the shared profiling timer or the app's message manager. Timings cover only the measured step:
 * column setup, and row filling for the removal test, are done before the timer starts.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls {
    public static class CyTablePerformanceTests {
        public static void AddingRowsTimeTest() {
            // Add rows timing test on CyTableView
            CyProfTimer timer = new CyProfTimer();
            // 20 columns by 10,000 rows gives 200,000 text cells, each created one by one below.
            CyTableView<CyTableViewCellSelector> grid = new CyTableView<CyTableViewCellSelector>();
            for ( int i = 0; i < 20; ++i ) {
                grid.Columns.Add( new CyTableViewColumn() );
            }
            // The label reads "TableView 10000 rows"; the timer starts after the columns exist, so
            // only row building and adding is measured.
            timer.Start( "TableView " + 10000 + " rows" );
            // Bounds updates stay suspended for the whole batch, and they resume before Stop, so
            // the deferred recalculation falls inside the measured time.
            grid.SuspendBoundsUpdates();
            for ( int i = 0; i < 10000; ++i ) {
                CyTableViewRow row = new CyTableViewRow();
                for ( int j = 0; j < 20; ++j ) {
                    row.Cells.Add( new CyTableViewTextCell( false ) );
                }
                grid.Rows.Add( row );
            }
            grid.ResumeBoundsUpdates();
            timer.Stop( true );

            // Add rows timing test on DataGridView
            DataGridView dataGrid = new DataGridView();
            for ( int i = 0; i < 20; ++i ) {
                string text = "column" + i.ToString();
                dataGrid.Columns.Add( text, text );
            }
            // The same timer object is reused for the second measurement.
            timer.Start( "DataGridView " + 10000 + " rows" );
            dataGrid.SuspendLayout();
            for ( int i = 0; i < 10000; ++i ) {
                // Each row is added as a new DataGridViewRow with no cells set by this code,
                // unlike the CyTableView loop, which builds every cell.
                dataGrid.Rows.Add( new DataGridViewRow() );
            }
            dataGrid.ResumeLayout();
            timer.Stop( true );
        }

        public static void RemovingRowsTimeTest() {

            CyProfTimer timer = new CyProfTimer();

            // Remove rows timing test on CyTableView
            CyTableView<CyTableViewCellSelector> grid = new CyTableView<CyTableViewCellSelector>();
            for ( int i = 0; i < 20; ++i ) {
                grid.Columns.Add( new CyTableViewColumn() );
            }
            grid.SuspendBoundsUpdates();
            // The grid is filled with 100,000 rows before the timer starts, so only the removals
            // are timed.
            for ( int i = 0; i < 100000; ++i ) {
                CyTableViewRow row = new CyTableViewRow();
                for ( int j = 0; j < 20; ++j ) {
                    row.Cells.Add( new CyTableViewTextCell( false ) );
                }
                grid.Rows.Add( row );
            }
            grid.ResumeBoundsUpdates();
            timer.Start( "TableView " + 100000 + " rows" );
            grid.SuspendBoundsUpdates();
            // Each pass removes the first row until none are left, which is 100,000 removals in
            // all.
            while ( grid.Rows.Count > 0 ) {
                grid.Rows.RemoveAt( 0 );
            }
            grid.ResumeBoundsUpdates();
            timer.Stop( true );

            // Remove rows timing test on DataGridView
            DataGridView dataGrid = new DataGridView();
            // DataGridView's placeholder row for user entry would count in RowCount and cannot be
            // removed, so without this the loop below could never empty the grid.
            dataGrid.AllowUserToAddRows = false;
            for ( int i = 0; i < 20; ++i ) {
                string text = "column" + i.ToString();
                dataGrid.Columns.Add( text, text );
            }
            dataGrid.SuspendLayout();
            for ( int i = 0; i < 100000; ++i ) {
                dataGrid.Rows.Add( new DataGridViewRow() );
            }
            dataGrid.ResumeLayout();
            timer.Start( "DataGridView " + 100000 + " rows" );
            dataGrid.SuspendLayout();
            while ( dataGrid.RowCount > 0 ) {
                dataGrid.Rows.RemoveAt( 0 );
            }
            dataGrid.ResumeLayout();
            timer.Stop( true );
        }

        public static void MemoryTest() {

            long initialMemory;
            long finalMemory;
            long memoryUsed;

            // CyTableView memory test - 10000 rows -------------------

            // Force garbage collection to free up memory
            GC.Collect();
            // Two back-to-back collections, followed by GetTotalMemory(true), which waits for
            // collection before it reads, aim to leave only live objects in the baseline.
            GC.Collect();

            // Get initial memory use
            initialMemory = GC.GetTotalMemory(true);
            
            // Add rows to table
            CyTableView<CyTableViewCellSelector> grid = new CyTableView<CyTableViewCellSelector>();
            for ( int i = 0; i < 20; ++i ) {
                grid.Columns.Add( new CyTableViewColumn() );
            }
            grid.SuspendBoundsUpdates();
            for ( int i = 0; i < 10000; ++i ) {
                CyTableViewRow row = new CyTableViewRow();
                for ( int j = 0; j < 20; ++j ) {
                    row.Cells.Add( new CyTableViewTextCell( false ) );
                }
                grid.Rows.Add( row );
            }
            grid.ResumeBoundsUpdates();

            // Force garbage collection to free up memory
            GC.Collect();
            GC.Collect();

            // Get final memory use
            finalMemory = GC.GetTotalMemory(true);

            // Report memory use in output window
            memoryUsed = finalMemory - initialMemory;
            CyApp.CurrentMsgMgr.Write( "TableView memory used for " + 10000 + " rows: " + memoryUsed );



            // DataGridView memory test - 10000 rows -------------------

            // Force garbage collection to free up memory
            GC.Collect();
            // The DataGridView phase takes its own fresh baseline, so its figure excludes memory
            // measured in the CyTableView phase.
            GC.Collect();

            // Get initial memory use
            initialMemory = GC.GetTotalMemory(true);
            
            // Add rows to table
            DataGridView dataGrid = new DataGridView();
            for ( int i = 0; i < 20; ++i ) {
                string text = "column" + i.ToString();
                dataGrid.Columns.Add( text, text );
            }
            dataGrid.SuspendLayout();
            for ( int i = 0; i < 10000; ++i ) {
                dataGrid.Rows.Add( new DataGridViewRow() );
            }
            dataGrid.ResumeLayout();

            // Force garbage collection to free up memory
            GC.Collect();
            GC.Collect();

            // Get final memory use
            finalMemory = GC.GetTotalMemory(true);

            // Report memory use in output window
            memoryUsed = finalMemory - initialMemory;
            CyApp.CurrentMsgMgr.Write( "DataGridView memory used for " + 10000 + " rows: " + memoryUsed );
        }
    }
}
