// Does the COM caller's part: Example <host:port> <service> <user> <company>
using System;
using KNmCaautBD;

static class Program
{
    /// <summary>
    /// Needs four arguments; with fewer, indexing args throws IndexOutOfRangeException at the first
    /// missing one, which for the company happens only after login has run.
    /// </summary>
    static void Main(string[] args)
    {
        using (var appServer = new KNmCaaut())
        {
            appServer.Set_Appserver(args[0], args[1]);
            object loginOut;
            string error;
            // The user goes in an object array, not as a bare string. A nonzero result means login
            // failed and error holds the reason, so no company is set.
            int login = appServer.ProgramLogin(new object[] { args[2] }, out loginOut, out error);
            Console.WriteLine("ProgramLogin: " + login);
            if (login != 0)
            {
                Console.WriteLine(error);
                return;
            }
            appServer.AsignaEmpresa(new object[] { args[3] });
            Console.WriteLine("AsignaEmpresa: " + args[3]);
            Console.WriteLine("BuscarFechaServidor: " + appServer.BuscarFechaServidor());
            object genericOut;
            int count = appServer.Generic(new object[] { "consulta" }, out genericOut);
            Console.WriteLine("Generic: " + count + " [" + string.Join(", ", (object[])genericOut) + "]");
        }
    }
}
