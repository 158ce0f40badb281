/*
 * Checks whether the database named in installer properties can be reached, and records the result
 * in the session property CONNOK as "T" or "F" instead of failing the action. Conn reads the DB*
 * properties and builds a connection string. It then sends it to OracleTest or to SqlTest, which
 * each open and immediately dispose a connection and report whether Open threw.
 */
using System;
using WindowsInstaller = Microsoft.Deployment.WindowsInstaller;
using MessageBox = System.Windows.Forms.MessageBox;

namespace BrivaTra.MainInstaller
{
    /// <summary>
    /// 自定义操作。以一个类表示所有安装过程中可能进行控制的操作。
    /// </summary>
    public class CustomActions
    {
        /// <summary>
        /// 连接到数据库服务器，测试连接是否成功，并将结果写入 CONNOK 属性。
        /// </summary>
        [WindowsInstaller.CustomAction]
        public static WindowsInstaller.ActionResult Conn(WindowsInstaller.Session session)
        {
            session.Log("Begin Conn");
            // Appending string.Empty turns a missing (null) property into "" before Trim, so an
            // unset property becomes an empty value rather than a crash.
            string dbtype = (session["DBTYPE"] + string.Empty).Trim();
            session.Log("DBTYPE:" + dbtype);
            string dbsource = (session["DBSOURCE"] + string.Empty).Trim();
            string dbname = (session["DBNAME"] + string.Empty).Trim();
            string dbuser = (session["DBUSER"] + string.Empty).Trim();
            string dbpassword = (session["DBPASSWORD"] + string.Empty).Trim();

            session.Log("Begin CustomAction1");
            string connstring = string.Empty;
            bool bOK = false;

            // DbConnectionStringBuilder quotes values containing semicolons or quotes, so
            // user-typed passwords cannot break the key/value format. DBNAME is not included at
            // this point.
            connstring = new System.Data.Common.DbConnectionStringBuilder { ["Data Source"] = dbsource, ["User id"] = dbuser, ["Password"] = dbpassword }.ConnectionString;

            // Comparison is case-sensitive after trimming; any other value, including empty, takes
            // the SQL Server branch.
            if (dbtype == "ORACLE" || dbtype == "2")
            {
                bOK = OracleTest(connstring);
            }
            else
            {
                // The first SQL Server attempt is silent, so its failure only triggers the retry
                // below.
                bOK = SqlTest(connstring, false);
                if (!bOK)
                {
                    // Re-parses the existing string and adds Initial Catalog; only this second
                    // attempt shows a message box on failure.
                    connstring = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connstring, ["Initial Catalog"] = dbname }.ConnectionString;
                    bOK = SqlTest(connstring, true);
                }
            }

            if (bOK)
                session["CONNOK"] = "T";
            else
                session["CONNOK"] = "F";

            // Success is returned even when both tests fail, so the installer continues and later
            // steps must read CONNOK.
            return WindowsInstaller.ActionResult.Success;
        }

        /// <summary>
        /// 尝试通过ADO.NET连接到数据库。
        /// </summary>
        /// <param name="connstring">连接字符串。</param>
        /// <param name="showmsg">连接失败是否显示失败消息。</param>
        private static bool SqlTest(string connstring, bool showmsg)
        {
            try
            {
                // Disposing right after Open means this only verifies reachability and
                // credentials; no connection is kept.
                using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(connstring))
                {
                    conn.Open();
                }
            }
            catch (Exception ex)
            {
                if (showmsg)
                    MessageBox.Show("数据库连接失败：" + ex.Message);
                return false;
            }

            return true;
        }

        public static bool OracleTest(string connstring)
        {
            try
            {
                using (System.Data.OracleClient.OracleConnection conn = new System.Data.OracleClient.OracleConnection(connstring))
                {
                    conn.Open();
                }
            }
            catch (Exception)
            {
                // Oracle failures are swallowed with no message, unlike the second SqlTest
                // attempt.
                return false;
            }
            return true;
        }
    }
}
