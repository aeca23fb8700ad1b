/*
 * These xUnit tests drive a real KNmIsapc client against the AppServer stub, which listens over
 * net.tcp on a free loopback port. Servidor is a class fixture: one host and one captured console
 * log serve every test, while xUnit builds a new KNmIsapcTests, and so a new client, for each
 * test. The stub prints one line per call, so tests read the server's view of a call from
 * Recibido. Tests that call CerrarSesiones abort every session on the shared host, so the next
 * test's client starts with a fresh session.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmIsapcBD;
using Midas;
using Xunit;

public class Servidor : IDisposable
{
    public readonly string Puerto;
    public readonly StringWriter Salida = new StringWriter();
    readonly ServiceHost host;

    public Servidor()
    {
        // Binding to port 0 makes the system pick a free port. The listener is then stopped so
        // that ServiceHost can open that same port.
        var libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
        libre.Stop();
        // The stub logs each call with Console.WriteLine on WCF worker threads. Synchronized
        // serialises those writes into the shared StringWriter. The redirect applies to the whole
        // test process.
        Console.SetOut(TextWriter.Synchronized(Salida));
        host = AppServer.AppServer.Iniciar(int.Parse(Puerto));
    }

    public void Dispose() { host.Abort(); }
}

public class KNmIsapcTests : IClassFixture<Servidor>, IDisposable
{
    readonly Servidor servidor;
    readonly KNmIsapc cliente = new KNmIsapc();
    object datos;
    string error;

    public KNmIsapcTests(Servidor servidor)
    {
        this.servidor = servidor;
        // The constructor does not log in. Job15 depends on this to reach the server's "not logged
        // in" fault.
        cliente.Set_Appserver("localhost", servidor.Puerto);
    }

    public void Dispose() { cliente.Dispose(); }

    void Login() { Assert.Equal(0, cliente.ProgramLogin(new object[] { "admin" }, out datos, out error)); }

    /// <summary>
    /// The text holds every line since the fixture started, including lines from earlier tests.
    /// Tests that need only new lines take its length first and read the Substring after it.
    /// </summary>
    string Recibido() { return servidor.Salida.ToString(); }

    [Fact]
    public void Job01_ProgramLogin()
    {
        Login();
        Assert.Equal("admin", ((object[])datos)[0]);
        Assert.IsType<int>(((object[])datos)[1]);
        Assert.Equal("", error);

        // An empty user name is rejected by the stub, which returns 1 and an error containing
        // "rechazado".
        Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out datos, out error));
        Assert.Contains("rechazado", error);
        // A bare string in place of an object array is expected to surface from the client as a
        // COMException.
        Assert.Throws<COMException>(() => cliente.ProgramLogin("admin", out datos, out error));

        // Al asignar otra vez el servidor, la conexión anterior se libera.
        cliente.Set_Appserver("localhost", servidor.Puerto);
        Login();
        // Only connections whose remote port is the server port are counted. That means the client
        // side of each link, since the server side's remote port is the client's ephemeral one. A
        // count of 1 shows that the connection opened before the second Set_Appserver was
        // released.
        Assert.Equal(1, IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
            .Count(c => c.RemoteEndPoint.Port.ToString() == servidor.Puerto && c.State == TcpState.Established));
    }

    [Fact]
    public void Job01_ProgramLogin_ConexionPerdida()
    {
        Login();
        AppServer.AppServer.CerrarSesiones();
        // After the server aborts the session, ProgramLogin is still expected to return 0. In that
        // case it gives datos as the integer 0 and a non-empty error instead of the login array.
        Assert.Equal(0, cliente.ProgramLogin(new object[] { "admin" }, out datos, out error));
        Assert.Equal(0, datos);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void Job02_BuscarFechaServidor()
    {
        Login();
        // Client and server run on the same machine, so a one-minute window either side of the
        // local clock is enough.
        Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void Job03_Generic_DBNull()
    {
        Login();
        // The stub echoes its input, so the 1 and {""} show that the client sends DBNull.Value as
        // a one-element array holding an empty string.
        Assert.Equal(1, cliente.Generic(DBNull.Value, out datos));
        Assert.Equal(new object[] { "" }, datos);
    }

    [Fact]
    public void Job04_EjecutarSQL()
    {
        Login();
        Assert.Equal(2, cliente.EjecutarSQL(new object[] { "SELECT 1", 5 }, out datos, out error));
        Assert.Equal(new object[] { "SELECT 1", 5 }, datos);
        Assert.Equal("", error);
    }

    [Fact]
    public void Job05_procesar_progreso()
    {
        Login();
        Assert.Equal(3, cliente.procesar(new object[] { "P", 1, 2 }, out datos, out error));
        Assert.Equal(new object[] { "P", 1, 2 }, datos);
        // progreso returns the array stored by the last procesar of the same session, not its own
        // argument. That is why the result is {"P", 1, 2} with count 3.
        Assert.Equal(3, cliente.progreso(new object[] { "P" }, out datos, out error));
        Assert.Equal(new object[] { "P", 1, 2 }, datos);
    }

    [Fact]
    public void Job06_AsignaEmpresa_Job08_BuscarPathProgramaArreglo()
    {
        Login();
        cliente.AsignaEmpresa(new object[] { "07" });
        cliente.BuscarPathProgramaArreglo(new object[] { "NM1", "NM2" }, "", "A", "admin", out datos);
        // The stub joins the company array with "/" and prefixes each program: {"07"} with "NM1"
        // gives "/07/NM1".
        Assert.Equal(new object[] { "/07/NM1", "/07/NM2" }, datos);
    }

    [Fact]
    public void Job07_ActualizarSalidas()
    {
        Login();
        cliente.ActualizarSalidas("NM100");
        Assert.Contains("ActualizarSalidas \"NM100\"", Recibido());
    }

    [Fact]
    public void Job09_GenerarRMT()
    {
        Login();
        Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void Job10_11_12_Proveedores()
    {
        Login();
        IAppServer appServer = cliente;
        object owner = "dueño";
        int errores, registros;
        // The stub returns null, and the client is expected to turn that into DBNull.Value.
        // OwnerData comes back unchanged.
        Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("dspJob", new byte[] { 4, 5 }, -1, out errores, ref owner));
        Assert.Equal(0, errores);
        Assert.Equal("dueño", owner);

        Assert.Contains("dspJob", (string)appServer.AS_GetProviderNames());
        Assert.Equal("dspJob: byte[2]", appServer.AS_GetParams("dspJob", ref owner));

        object parametros = 7;
        Assert.Equal(new byte[] { 4, 5 }, appServer.AS_GetRecords("dspJob", -1, out registros, 0, null, ref parametros, ref owner));
        Assert.Equal("", parametros);
        // The log line shows that the client sent CommandText null as "" and wrapped the single
        // parameter 7 in an array. After the call, parametros comes back as "".
        Assert.Contains("AS_GetRecords \"dspJob\", -1, 0, \"\", {7}", Recibido());

        Assert.Equal("fila", appServer.AS_RowRequest("dspJob", "fila", 1, ref owner));
        // DBNull.Value reaches the server as {""}, and the stub's Texto formats that as the string
        // returned here.
        Assert.Equal("{\"\"}", appServer.AS_DataRequest("dspJob", DBNull.Value));
    }

    [Fact]
    public void Job13_AS_Execute()
    {
        Login();
        IAppServer appServer = cliente;
        object owner = "", parametros = "";
        int errores;
        appServer.AS_ApplyUpdates("dspExec", new byte[0], -1, out errores, ref owner);
        appServer.AS_Execute("dspExec", "BORRAR", ref parametros, ref owner);
        Assert.Equal("BORRAR", owner);

        AppServer.AppServer.CerrarSesiones();
        int antes = Recibido().Length;
        // After the sessions are aborted, AS_Execute is expected to fail, and no new ProgramLogin
        // may appear in the log. This differs from Job14, where EjecutarSQL logs in again by
        // itself.
        Assert.Throws<COMException>(() => appServer.AS_Execute("dspExec", "BORRAR", ref parametros, ref owner));
        Assert.DoesNotContain("ProgramLogin", Recibido().Substring(antes));
    }

    [Fact]
    public void Job14_Reconexion()
    {
        Login();
        AppServer.AppServer.CerrarSesiones();
        int antes = Recibido().Length;
        Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT 2" }, out datos, out error));
        Assert.Equal(new object[] { "SELECT 2" }, datos);
        // The client is expected to repeat the last login, user "admin", before it retries the SQL
        // call on the new session.
        Assert.Contains("ProgramLogin \"admin\"", Recibido().Substring(antes));
    }

    [Fact]
    public void Job15_FaultSinLogin()
    {
        // The stub's fault names ProgramLogin, and that text is expected to reach the caller as
        // the COMException message.
        var fallo = Assert.Throws<COMException>(() => cliente.GenerarRMT(new object[0]));
        Assert.Contains("ProgramLogin", fallo.Message);
    }

    [Fact]
    public void Job16_Dispose()
    {
        Login();
        // The test's own Dispose then disposes this client a second time, so repeated Dispose must
        // not throw.
        cliente.Dispose();
        Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        // Disposing a client that never connected must not throw either.
        new KNmIsapc().Dispose();
    }
}
