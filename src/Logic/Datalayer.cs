/*
 * Owns one SqlConnection built from the "ERP" connection string in the application configuration,
 * and runs every command on it. Every method except ExecuteCMD first calls InitializeConnection,
 * which closes and reopens the connection, so each call starts on a freshly opened connection.
 * ExecuteCMD does the same steps inline. Non-queries run in a transaction that is committed after
 * the command returns. Because the connection object is shared, every call on one instance uses
 * it, including the Task.Run ones.
 */
using System.Data.SqlClient;
using System.Threading.Tasks;
using System;

namespace MacAddressValidator.Logic
{
    public class Datalayer
    {
           /// <summary>
           /// If the "ERP" entry is missing, reading ConnectionString throws as soon as an instance
           /// is created.
           /// </summary>
           SqlConnection conObjERP = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ERP"].ConnectionString);

        public void InitializeConnection()
        {
            // Closing first means an already open connection is reset, rather than Open throwing
            // on it.
            if (conObjERP.State == System.Data.ConnectionState.Open)
                conObjERP.Close();

            conObjERP.Open();
        }

        /// <summary>
        /// For Execute Non Query - INSERT/UPDATE/DELETE
        /// </summary>
        public void ExecuteCMD(SqlCommand cmd)
        {
            conObjERP.Close();
            conObjERP.Open();
            // The command must carry this transaction, because SqlClient rejects a command on a
            // connection with a pending transaction unless cmd.Transaction matches it.
            SqlTransaction tran = conObjERP.BeginTransaction();

            cmd.Connection = conObjERP;
            cmd.Transaction = tran;
            cmd.ExecuteNonQuery();
            tran.Commit();
            conObjERP.Close();
        }

        public Task<string> ExecuteAsyncCMD(SqlCommand cmd)
        {
            return Task.Run(() =>
            {

                InitializeConnection();
                SqlTransaction tran = conObjERP.BeginTransaction();

                cmd.Connection = conObjERP;
                cmd.Transaction = tran;
                cmd.ExecuteNonQuery();
                tran.Commit();
                return string.Empty;
            });
        }

        /// <summary>
        /// For Select "*"
        /// </summary>
        public System.Data.DataTable GetDataTable(SqlCommand cmd)
        {

        InitializeConnection();
            cmd.Connection = conObjERP;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            System.Data.DataTable dtResult = new System.Data.DataTable();
            da.Fill(dtResult);
            // Fill leaves an already open connection open, so it is closed here explicitly.
            conObjERP.Close();
            if (dtResult != null)
            {
                return dtResult;
            }
            else
            {
                return null;
            }
        }
        public System.Data.DataSet ReturnDataSet(SqlCommand cmd)
        {
            InitializeConnection();
            cmd.Connection = conObjERP;

            SqlDataAdapter da = new SqlDataAdapter(cmd);
            System.Data.DataSet dtResult = new System.Data.DataSet();
            // The connection is not closed here; the next call's InitializeConnection closes and
            // reopens it.
            da.Fill(dtResult);
            if (dtResult != null)
            {
                return dtResult;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns Datareader Object 
        /// </summary>
        public SqlDataReader GetReader(SqlCommand cmd)
        {
            InitializeConnection();

            cmd.Connection = conObjERP;
            // With CloseConnection, the connection closes when the caller closes the reader, as
            // return_string does.
            return cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// Returns Single Data
        /// </summary>
        public string GetScalar(SqlCommand cmd)
        {
            InitializeConnection();

            cmd.Connection = conObjERP;

            // Yields null when the query returns no row, and an empty string for a database NULL.
            return cmd.ExecuteScalar()?.ToString();
        }

    public Task<System.Data.DataSet> GetAsyncDataSet(string gstrQrystr)
        {
            return Task.Run(() =>
            {

                InitializeConnection();
                // Builds the command from the raw query text on the shared connection, which was
                // opened just before.
                SqlDataAdapter da = new SqlDataAdapter(gstrQrystr, conObjERP);
                System.Data.DataSet ds = new System.Data.DataSet();
                da.Fill(ds);
                return ds;
            });

        }
    }
}
