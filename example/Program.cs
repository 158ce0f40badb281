/*
 * Console harness that copies "name=value" arguments into an installer session's properties, runs
 * the Conn custom action, and prints its result with the CONNOK property.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;

namespace BrivaTra.MainInstaller
{
    static class Program
    {
        static void Main(string[] args)
        {
            Session session = Session.FromHandle((IntPtr)1, false);
            // Name is the text before the first '=' and value is everything after it, so "A=b=c"
            // sets A to "b=c".
            foreach (string arg in args)
                session[arg.Split('=')[0]] = arg.Substring(arg.IndexOf('=') + 1);
            Console.WriteLine(CustomActions.Conn(session) + " CONNOK=" + session["CONNOK"]);
        }
    }
}
