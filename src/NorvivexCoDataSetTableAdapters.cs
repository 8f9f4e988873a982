/*
 * Fills typed tables of the NorvivexCo data set with every column and row of the database table
 * whose name equals the DataTable's TableName. The connection string comes from the application
 * settings. Each adapter's Fill only hands its table to the shared FillTable, so every adapter
 * follows the same ClearBeforeFill rule.
 */
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;

namespace SynoTia.NorvivexCoDataSetTableAdapters
{
    //=========================================
    //  Table adapters: fill a typed table from the table of the same name
    //=========================================
    public abstract class TableAdapterBase : Component
    {
        public bool ClearBeforeFill { get; set; } = true;

        protected int FillTable(DataTable dataTable)
        {
            // With ClearBeforeFill false, the rows already in the table stay. Read rows are added
            // to them, or merged by primary key where the table has one, as SqlDataAdapter.Fill
            // does.
            if (ClearBeforeFill)
                dataTable.Clear();
            SqlDataAdapter adapter = new SqlDataAdapter("SELECT * FROM [" + dataTable.TableName + "]", Properties.Settings.Default.NorvivexCoConnectionString);
            // Fill opens and closes the connection itself and returns the number of rows it added
            // or refreshed.
            return adapter.Fill(dataTable);
        }
    }

    public class tblSTORE_DynamicNameLogoTableAdapter : TableAdapterBase
    {
        public int Fill(NorvivexCoDataSet.tblSTORE_DynamicNameLogoDataTable dataTable) { return FillTable(dataTable); }
    }

    public class tblSTORE_DynamicNameLogoDetailsTableAdapter : TableAdapterBase
    {
        public int Fill(NorvivexCoDataSet.tblSTORE_DynamicNameLogoDetailsDataTable dataTable) { return FillTable(dataTable); }
    }

    public class tblSTORE_DynamicCommentsTableAdapter : TableAdapterBase
    {
        public int Fill(NorvivexCoDataSet.tblSTORE_DynamicCommentsDataTable dataTable) { return FillTable(dataTable); }
    }
}
