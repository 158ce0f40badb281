/*
 * Parameterized tests that load '|'-separated property pairs into a fresh session, run Conn, and
 * check the CONNOK flag it writes.
 */
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace BrivaTra.MainInstaller
{
    public class ConnTests
    {
        static int handle = 1;

        [Theory]
        [InlineData("F", "DBTYPE=2|DBSOURCE=orcl|DBUSER=scott|DBPASSWORD=lion")]
        [InlineData("T", "DBTYPE= ORACLE |DBSOURCE=orcl|DBUSER=scott|DBPASSWORD=tiger")]
        [InlineData("T", "DBSOURCE=127.0.0.1,14330|DBUSER=sa|DBPASSWORD=se;cret")]
        public void Conn(string connok, string properties)
        {
            // Pre-increment gives each case its own handle value, starting at 2.
            Session session = Session.FromHandle((System.IntPtr)(++handle), false);
            // Each pair is split on every '=', so only the text between the first and second '='
            // becomes the value.
            foreach (string property in properties.Split('|'))
                session[property.Split('=')[0]] = property.Split('=')[1];
            // Conn must return Success even on failure; the outcome is carried only by CONNOK
            // being "T" or "F".
            Assert.Equal(ActionResult.Success, CustomActions.Conn(session));
            Assert.Equal(connok, session["CONNOK"]);
        }
    }
}
