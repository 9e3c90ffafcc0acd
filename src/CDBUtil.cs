using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    /// <summary>
    /// Database access of the back office: the connection that Web.config names, and the rows of a query.
    /// </summary>
    public class CDBUtil
    {
        public MySqlConnection EstablishConnection()
        {
            MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["POSMySQL"].ConnectionString);
            con.Open();
            return con;
        }

        public DataTable List(string query, MySqlConnection con)
        {
            DataTable dt = new DataTable();
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(query, con))
            {
                adapter.Fill(dt);
            }
            return dt;
        }
    }
}
