using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmCerlaBD;
using Xunit;

public class KNmCerlaTests : IDisposable
{
    private readonly int port;
    private ServiceHost host;
    private readonly KNmCerla cerla = new KNmCerla();
    private object data;
    private object owner = "owner";
    private string error;

    public KNmCerlaTests()
    {
        // Binding to port 0 makes the OS pick a free port. The listener is stopped right away so
        // the service host can bind that port itself.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = KNmCerlaServer.KNmCerlaServer.Open(port);
        cerla.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        // The client is disposed before the host closes, so its channel is released while the
        // server is still listening.
        cerla.Dispose();
        host.Close();
    }

    /// <summary>
    /// The return code is ignored. AFailedReloginThrowsItsError passes "" on purpose so the session
    /// stays logged out while the client still holds that user.
    /// </summary>
    private void Login(string user = "ana")
    {
        cerla.ProgramLogin(new object[] { user }, out data, out error);
    }

    /// <summary>
    /// The new host keeps the port but starts with no sessions, so the client's existing session is
    /// gone on the server.
    /// </summary>
    private void RestartServer()
    {
        host.Close();
        host = KNmCerlaServer.KNmCerlaServer.Open(port);
    }

    [Fact]
    public void ProgramLoginReturnsTheServersAnswer()
    {
        Assert.Equal(0, cerla.ProgramLogin(new object[] { "ana" }, out data, out error));
        Assert.Equal(new object[] { "ana" }, data);
        Assert.Equal(1, cerla.ProgramLogin(new object[] { "" }, out data, out error));
        Assert.Equal("Debe ingresar el usuario", error);
    }

    [Fact]
    public void ReadsThroughAProvider()
    {
        Login();
        int records;
        object parameters = DBNull.Value;
        // No packet was ever stored under "lectura", so the server returns null and the record
        // count is 0.
        Assert.Null(cerla.AS_GetRecords("lectura", -1, out records, 0, null, ref parameters, ref owner));
        Assert.Equal(0, records);
        Assert.Equal("", parameters);
        // The server echoes OwnerData, so the field's initial "owner" appears after the provider
        // name.
        Assert.Equal("lectura:owner", cerla.AS_GetParams("lectura", ref owner));
        Assert.Equal("lectura:2:fila", cerla.AS_RowRequest("lectura", "fila", 2, ref owner));
        Assert.Equal("lectura:", cerla.AS_DataRequest("lectura", DBNull.Value));
        cerla.AS_ApplyUpdates("nombres", new byte[] { 1 }, 0, out records, ref owner);
        // Contains rather than Equal, because the name list also holds providers that other tests
        // wrote into the shared static dictionary.
        Assert.Contains("nombres", (string)cerla.AS_GetProviderNames());
    }

    [Fact]
    public void WritesThroughAProvider()
    {
        Login();
        int count;
        object parameters = new object[] { "p" };
        Assert.Equal(DBNull.Value, cerla.AS_ApplyUpdates("escritura", new byte[] { 7, 8 }, 0, out count, ref owner));
        Assert.Equal(0, count);
        // The bytes stored by AS_ApplyUpdates come back unchanged, and the count is 1 because the
        // server finds a packet.
        Assert.Equal(new byte[] { 7, 8 }, cerla.AS_GetRecords("escritura", -1, out count, 0, "", ref parameters, ref owner));
        Assert.Equal(1, count);
        Assert.Equal("", parameters);
        parameters = "p";
        cerla.AS_Execute("escritura", "borrar", ref parameters, ref owner);
        Assert.Equal("escritura ejecuto borrar", parameters);
    }

    [Fact]
    public void GenericSendsDBNullAsOneEmptyString()
    {
        Login();
        Assert.Equal(1, cerla.Generic(DBNull.Value, out data));
        // DBNull reaches the server as a one-element array holding "". Length 1 is returned, the
        // join of [""] is "", and company is null because AsignaEmpresa was never called.
        Assert.Equal(new object[] { "ana", null, "" }, data);
    }

    [Fact]
    public void BuscarFechaServidorReturnsTheServersTime()
    {
        Login();
        // The server answers with its own clock on the same machine, so a two-minute window around
        // the test's clock is enough.
        Assert.InRange(cerla.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void AsignaEmpresaSetsTheSessionsCompany()
    {
        Login();
        cerla.AsignaEmpresa(new object[] { "EMP01" });
        cerla.Generic(new object[] { "a", "b" }, out data);
        Assert.Equal(new object[] { "ana", "EMP01", "a,b" }, data);
    }

    [Fact]
    public void ProgramsPathsAndOutputs()
    {
        Login();
        cerla.AsignaEmpresa(new object[] { "EMP01" });
        cerla.BuscarPathProgramaArreglo(new object[] { "NOM1", "NOM2" }, "x=1", "A", "ana", out data);
        Assert.Equal(new object[] { "EMP01/NOM1?x=1&tipo=A&usuario=ana", "EMP01/NOM2?x=1&tipo=A&usuario=ana" }, data);
        // The server returns the input array's length, so three items give 3.
        Assert.Equal(3, cerla.GenerarRMT(new object[] { 1, 2, 3 }));
        cerla.ActualizarSalidas("NOM1");
    }

    [Fact]
    public void EjecutarSQLAnswersTheStatement()
    {
        Login();
        Assert.Equal(0, cerla.EjecutarSQL(new object[] { "select 1" }, out data, out error));
        // The statement counter belongs to the session and starts at 1. No company is set, so user
        // + "@" + company gives "ana@".
        Assert.Equal(new object[] { "select 1", 1, "ana@" }, data);
        Assert.Equal("", error);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        // Disposing a client that never made a call must not throw.
        new KNmCerla().Dispose();
        cerla.Dispose();
        // After Dispose, calls fail with a COMException whose message names
        // ObjectDisposedException.
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => cerla.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void FaultsReachTheCallerAsCOMException()
    {
        int records;
        object parameters = "";
        // A FaultException raised on the server reaches the caller as a COMException carrying the
        // same message, both before and after login.
        Assert.Equal("La sesion no ha ingresado: llame primero a ProgramLogin",
            Assert.Throws<COMException>(() => cerla.BuscarFechaServidor()).Message);
        Assert.Equal("La sesion no ha ingresado: llame primero a ProgramLogin",
            Assert.Throws<COMException>(() => cerla.AS_GetRecords("p", -1, out records, 0, "", ref parameters, ref owner)).Message);
        Login();
        Assert.Equal("AS_Execute sin CommandText",
            Assert.Throws<COMException>(() => cerla.AS_Execute("p", "", ref parameters, ref owner)).Message);
    }

    [Fact]
    public void AfterARestartAS_GetRecordsLogsInAgain()
    {
        Login();
        RestartServer();
        int records;
        object parameters = "";
        // After the restart, the call still succeeds and returns "" parameters, so the client has
        // logged in again on the new session.
        cerla.AS_GetRecords("relogin", -1, out records, 0, "", ref parameters, ref owner);
        Assert.Equal("", parameters);
    }

    [Fact]
    public void AfterARestartEjecutarSQLLogsInAgain()
    {
        Login();
        RestartServer();
        // The relogin opens a fresh session, so the counter is back at 1 and the user "ana" is
        // restored, while the company is still unset.
        Assert.Equal(0, cerla.EjecutarSQL(new object[] { "select 1" }, out data, out error));
        Assert.Equal(new object[] { "select 1", 1, "ana@" }, data);
    }

    [Fact]
    public void AfterARestartBuscarFechaServidorReportsInactivity()
    {
        Login();
        RestartServer();
        // BuscarFechaServidor does not log in again; it throws an inactivity message instead.
        Assert.Contains("El tiempo de inactividad ha sido superado",
            Assert.Throws<COMException>(() => cerla.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void AfterARestartProgramLoginReturnsTheError()
    {
        Login();
        RestartServer();
        // An explicit ProgramLogin after the restart returns 1 with a non-empty error rather than
        // reconnecting.
        Assert.Equal(1, cerla.ProgramLogin(new object[] { "ana" }, out data, out error));
        Assert.NotEmpty(error);
    }

    [Fact]
    public void AFailedReloginThrowsItsError()
    {
        Login("");
        RestartServer();
        int count;
        Assert.Equal("Debe ingresar el usuario",
            Assert.Throws<COMException>(() => cerla.AS_ApplyUpdates("p", new byte[0], 0, out count, ref owner)).Message);
    }

    [Fact]
    public void NonArrayInputs()
    {
        Login();
        // The two members handle a non-array input differently: GenerarRMT wraps the cast failure
        // in a COMException, while AS_DataRequest lets InvalidCastException through unwrapped.
        Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => cerla.GenerarRMT("x")).Message);
        Assert.Throws<InvalidCastException>(() => cerla.AS_DataRequest("p", "x"));
    }
}
