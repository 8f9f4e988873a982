/*
 * Checks a user's password against the users table. A parameterized query counts the rows with the
 * given id and password, and the check passes only when exactly one row matches.
 */
using System;
using System.Data.SqlClient;

namespace SynoTia
{
    public class FaktorForoshClass
    {
        //=========================================
        //  validateuserPassword
        //=========================================
        public static bool validateuserPassword(string con, int user, string pass)
        {
            using (SqlConnection myConnection = new SqlConnection(con))
            {
                SqlCommand myCommand = new SqlCommand("SELECT COUNT(*) FROM [tblIMS_Users] WHERE [iId] = @iId AND [chPassword] = @chPassword", myConnection);
                myCommand.Parameters.AddWithValue("@iId", user);
                myCommand.Parameters.AddWithValue("@chPassword", pass);
                myConnection.Open();
                // ExecuteScalar returns the count, so no match and two or more matches both give
                // false.
                return Convert.ToInt32(myCommand.ExecuteScalar()) == 1;
            }
        }
    }
}
