/*
 * Builds INSERT and UPDATE commands for one DataRow, taking the table and column names from its
 * DataTable and binding each value as an @column parameter. The commands carry no connection, so
 * the caller must give them one before running them.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Norvivex_Developers
{
    public class GenerateSQL
    {
        //=========================================
        //  CreateInsertCommand: INSERT of every column but the identity
        //=========================================
        public static SqlCommand CreateInsertCommand(DataRow row)
        {
            SqlCommand command = new SqlCommand();
            List<string> names = new List<string>();
            List<string> values = new List<string>();
            foreach (DataColumn column in row.Table.Columns)
            {
                // Identity columns are left out, so the server assigns their values and the row's
                // value for them is not sent.
                if (column.AutoIncrement)
                    continue;
                names.Add("[" + column.ColumnName + "]");
                values.Add("@" + column.ColumnName);
                // AddWithValue infers the SQL type from the value, and DBNull.Value in the row is
                // sent as NULL.
                command.Parameters.AddWithValue("@" + column.ColumnName, row[column]);
            }
            // Example: table T with identity iId and columns chName and iCount gives INSERT INTO
            // [T] ([chName], [iCount]) VALUES (@chName, @iCount).
            command.CommandText = "INSERT INTO [" + row.Table.TableName + "] (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", values) + ")";
            return command;
        }

        //=========================================
        //  CreateUpdateCommand: UPDATE of every other column by the primary key
        //=========================================
        public static SqlCommand CreateUpdateCommand(DataRow row)
        {
            SqlCommand command = new SqlCommand();
            // Rows are matched by the DataTable's PrimaryKey columns, using the row's current
            // values for them.
            List<DataColumn> keys = new List<DataColumn>(row.Table.PrimaryKey);
            List<string> sets = new List<string>();
            List<string> where = new List<string>();
            foreach (DataColumn column in row.Table.Columns)
            {
                // Every column gets one parameter, which is used once, in either SET or WHERE.
                command.Parameters.AddWithValue("@" + column.ColumnName, row[column]);
                if (keys.Contains(column))
                    where.Add("[" + column.ColumnName + "] = @" + column.ColumnName);
                else
                    sets.Add("[" + column.ColumnName + "] = @" + column.ColumnName);
            }
            // Example: key iId with columns chName and iCount gives UPDATE [T] SET [chName] =
            // @chName, [iCount] = @iCount WHERE [iId] = @iId. Composite keys are joined with AND.
            command.CommandText = "UPDATE [" + row.Table.TableName + "] SET " + string.Join(", ", sets) + " WHERE " + string.Join(" AND ", where);
            return command;
        }
    }
}
