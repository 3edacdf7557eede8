using System;
using KGnApladBD;

// The host's part: creates the COM class as a client program would and logs in.
// Arguments: host port user password
KGnAplad server = new KGnAplad();
server.Set_Appserver(args[0], args[1]);
int result = server.ProgramLogin(new object[] { args[2], args[3] }, out object data, out string error);
Console.WriteLine("ProgramLogin: " + result + " " + error);
if (result == 0)
{
    Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
    Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
}
server.Dispose();
