// Example: what a Delphi Kactus client does at its start, through KSlReqpe.
// mono Cliente.exe ADDRESS USER PASSWORD
using System;
using KSlReqpeBD;

namespace Cliente
{
    static class Program
    {
        static void Main(string[] args)
        {
            var server = new KSlReqpe();
            // The first argument is the host:port address from the usage line, and the service
            // name is always KSlReqpe.
            server.Set_Appserver(args[0], "KSlReqpe");

            object dataOut;
            string error;
            // User and password travel together in one object array; a code of 0 with non-null
            // data is the only case that goes on to the other calls.
            int code = server.ProgramLogin(new object[] { args[1], args[2] }, out dataOut, out error);
            object[] userData = dataOut as object[];
            Console.WriteLine("ProgramLogin: " + code + " " + (userData != null ? string.Join(", ", userData) : error));

            if (code == 0 && userData != null)
            {
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
            }
            server.Dispose();
        }
    }
}
