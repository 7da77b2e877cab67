/*
 * Thin query helpers that wrap a SQL string and optional parameters in a SqlCommand and hand it to
 * one Datalayer instance, which supplies the connection. Execute runs non-queries inside a
 * committed transaction. The return_ methods read results back as a DataTable, a DataSet or a
 * single string.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace MacAddressValidator.Logic
{
    public class CommonLogics
    {
        Datalayer DL = new Datalayer();

        public void Execute(string qry)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = qry;
            DL.ExecuteCMD(cmd);
        }
        public void Execute(string qry, params SqlParameter[] parameters)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = qry;
            // Parameters are bound by name to the @-placeholders in qry, as the queries in auth
            // use.
            cmd.Parameters.AddRange(parameters);
            DL.ExecuteCMD(cmd);
        }
        public System.Data.DataTable return_datatable(string qry)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = qry;

            return DL.GetDataTable(cmd);
        }
        public System.Data.DataTable return_datatable(string qry, params SqlParameter[] parameters)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = qry;
            cmd.Parameters.AddRange(parameters);

            return DL.GetDataTable(cmd);
        }
        public System.Data.DataSet return_dataset(string qry)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = qry;

            return DL.ReturnDataSet(cmd);
        }
        /// <summary>
        /// Returns the first column of the first row as text, or an empty string when no row comes
        /// back. Closing the reader also closes the connection, because GetReader opens it with
        /// CloseConnection.
        /// </summary>
        public string return_string(string qry)
        {
            string val = "";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = qry;
            SqlDataReader _rdr = DL.GetReader(cmd);
            if (_rdr.Read())
            {
                val = _rdr[0].ToString();
            }
            _rdr.Close();
            return val;
        }
    }
}
