/*
 * Runs a second command on the connection and transaction of an existing command and returns the
 * number of rows it affected.
 */
using System.Data.SqlClient;

namespace Evrirel
{
    public class CommonCommands
    {
        //=========================================
        //  ExecuteTCommand: runs toSend on the connection and transaction of inTransaction
        //=========================================
        public static int ExecuteTCommand(SqlCommand inTransaction, SqlCommand toSend)
        {
            toSend.Connection = inTransaction.Connection;
            // SqlClient throws if a command runs on a connection that has a pending local
            // transaction it is not part of, so the transaction is copied along with the
            // connection.
            toSend.Transaction = inTransaction.Transaction;
            return toSend.ExecuteNonQuery();
        }
    }
}
