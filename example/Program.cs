// Does the COM host's part: dotnet run --project example -- SERVER PORT USER SQL
using System;
using KNmCtIncBD;

// Arguments in order: SERVER PORT USER SQL.
var server = new KNmCtInc();
server.Set_Appserver(args[0], args[1]);
int login = server.ProgramLogin(new object[] { args[2] }, out object dataOut, out string error);
Console.WriteLine($"ProgramLogin: {login} {error}");
Console.WriteLine($"BuscarFechaServidor: {server.BuscarFechaServidor()}");
int result = server.EjecutarSQL(new object[] { args[3] }, out object rows, out error);
Console.WriteLine($"EjecutarSQL: {result} {error}");
// A null rows gives the empty array, so the loop prints nothing.
foreach (object[] row in (object[])rows ?? new object[0])
    Console.WriteLine(string.Join(" | ", row));
server.Dispose();
