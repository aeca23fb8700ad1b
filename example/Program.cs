// Plays the COM client's part: mono Example.exe HOST PORT USER
using System;
using KNmIsapcBD;
using Midas;

/// <summary>
/// Runs as a console program and expects at least three arguments: host, port and user name.
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        // The using block disposes the client when Main leaves, including when a call throws.
        using (var servidor = new KNmIsapc())
        {
            object datos; string error;
            // Set_Appserver comes before any other call, and ProgramLogin before the data calls;
            // the tests show that a call made without a login fails with a COMException.
            servidor.Set_Appserver(args[0], args[1]);
            int resultado = servidor.ProgramLogin(new object[] { args[2] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + string.Join(", ", (object[])datos) + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
            resultado = servidor.EjecutarSQL(new object[] { "SELECT 1", args[2] }, out datos, out error);
            Console.WriteLine("EjecutarSQL: " + resultado + " " + string.Join(", ", (object[])datos));

            // The provider calls below go through the Midas IAppServer interface, which KNmIsapc
            // implements.
            IAppServer appServer = servidor;
            object ownerData = "";
            int errores, registros;
            // AS_GetRecords uses the same provider name. Against the AppServer stub it returns
            // exactly the bytes stored by this call, so this call has to come first.
            appServer.AS_ApplyUpdates("dspEjemplo", new byte[] { 1, 2, 3 }, -1, out errores, ref ownerData);
            object parametros = DBNull.Value;
            var paquete = (byte[])appServer.AS_GetRecords("dspEjemplo", -1, out registros, 0, null, ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + BitConverter.ToString(paquete) + " errores al guardar: " + errores);
        }
    }
}
