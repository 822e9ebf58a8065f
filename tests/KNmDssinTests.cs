/*
 * Runs the KNmDssin client against one server process that the Servidor fixture shares across the
 * whole class. The tests check what each call returns, and how the client turns server faults and
 * null replies into COMException and DBNull results. Most tests go through Conectado, which points
 * the client at the server and logs in, because a session without a login has its calls refused.
 * The server keeps its provider tables for all sessions and for the life of the process, so each
 * test writes only to its own provider name.
 */
using System;
using System.Runtime.InteropServices;
using KNmDssinBD;
using Xunit;

public class KNmDssinTests : IClassFixture<Servidor>
{
    readonly Servidor servidor;
    // Tables are shared by all sessions, so each test uses its own provider.
    readonly string proveedor = "P" + Guid.NewGuid().ToString("N");

    public KNmDssinTests(Servidor servidor) => this.servidor = servidor;

    /// <summary>
    /// Returns a client whose session is already logged in. If login fails, the assertion on 0
    /// stops the test at once, so later failures are not blamed on the wrong call. The path
    /// KNmDssin matches the endpoint path that the server opens.
    /// </summary>
    KNmDssin Conectado()
    {
        var kn = new KNmDssin();
        kn.Set_Appserver(servidor.Direccion, "KNmDssin");
        Assert.Equal(0, kn.ProgramLogin(new object[] { "ana", "clave" }, out _, out _));
        return kn;
    }

    [Fact]
    public void LlamadaAntesDeSetAppserverEsCOMException()
    {
        // Set_Appserver is never called, so there is no channel. Every call, the login included,
        // must fail as a COMException without reaching any server.
        var kn = new KNmDssin();
        Assert.Throws<COMException>(() => kn.AS_GetProviderNames());
        Assert.Throws<COMException>(() => kn.ProgramLogin(new object[] { "ana", "" }, out _, out _));
        Assert.Throws<COMException>(() => kn.BuscarFechaServidor());
    }

    [Fact]
    public void ProgramLoginAceptaYRechaza()
    {
        using var kn = new KNmDssin();
        kn.Set_Appserver(servidor.Direccion, "KNmDssin");
        // An empty user name is refused with result 1 and the text Usuario vacio. The same client
        // can then log in, and the login data comes back holding just the user name.
        Assert.Equal(1, kn.ProgramLogin(new object[] { "", "clave" }, out _, out string error));
        Assert.Equal("Usuario vacio", error);
        Assert.Equal(0, kn.ProgramLogin(new object[] { "ana", "clave" }, out object datos, out error));
        Assert.Equal(new object[] { "ana" }, datos);
    }

    [Fact]
    public void LlamadaSinLoginLlevaElTextoDeLaFalla()
    {
        using var kn = new KNmDssin();
        kn.Set_Appserver(servidor.Direccion, "KNmDssin");
        // A server fault reaches the caller as a COMException whose Message is exactly the fault
        // reason, with nothing added.
        var ex = Assert.Throws<COMException>(() => kn.AS_GetProviderNames());
        Assert.Equal("Sesion sin login: AS_GetProviderNames", ex.Message);
        ex = Assert.Throws<COMException>(() => kn.EjecutarSQL(new object[] { "x" }, out _, out _));
        Assert.Equal("Sesion sin login: EjecutarSQL", ex.Message);
    }

    [Fact]
    public void ApplyUpdatesDevuelveDBNullYGetRecordsLeeLasFilas()
    {
        using var kn = Conectado();
        object owner = "";
        foreach (var fila in new[] { "1;Ana", "2;Luis", "3;Eva" })
        {
            // The server's null reply from AS_ApplyUpdates comes back to the caller as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, kn.AS_ApplyUpdates(proveedor, fila, 0, out int errores, ref owner));
            Assert.Equal(0, errores);
        }
        // Traced: parametros 5 reaches the server as a one-item array, so owner becomes "sel" +
        // "|" + "5". A Count of 2 out of three rows gives the first two rows joined by newlines.
        // parametros itself comes back as an empty string.
        object parametros = 5;
        Assert.Equal("1;Ana\n2;Luis", kn.AS_GetRecords(proveedor, 2, out int registros, 0, "sel", ref parametros, ref owner));
        Assert.Equal(2, registros);
        Assert.Equal("", parametros);
        Assert.Equal("sel|5", owner);
        // DBNull.Value together with a null command text leaves owner as a bare "|", with nothing
        // on either side. A Count of -1 returns all three rows.
        parametros = DBNull.Value;
        Assert.Equal("1;Ana\n2;Luis\n3;Eva", kn.AS_GetRecords(proveedor, -1, out registros, 0, null, ref parametros, ref owner));
        Assert.Equal(3, registros);
        Assert.Equal("|", owner);
        // An array is sent item by item, so owner becomes "" + "|" + "a|1". A Count of 0 returns
        // no rows.
        parametros = new object[] { "a", 1 };
        kn.AS_GetRecords(proveedor, 0, out registros, 0, "", ref parametros, ref owner);
        Assert.Equal("|a|1", owner);
    }

    [Fact]
    public void GetProviderNamesListaLasTablas()
    {
        using var kn = Conectado();
        object owner = "";
        kn.AS_ApplyUpdates(proveedor, "1", 0, out _, ref owner);
        // Providers written by other tests may also be listed, so only membership is checked.
        Assert.Contains(proveedor, ((string)kn.AS_GetProviderNames()).Split('\n'));
    }

    [Fact]
    public void DataRequestEnviaDBNullComoCadenaVacia()
    {
        using var kn = Conectado();
        Assert.Equal(proveedor + ":a|b", kn.AS_DataRequest(proveedor, new object[] { "a", "b" }));
        // DBNull.Value passed as Data is sent as an empty value, so nothing follows the colon.
        Assert.Equal(proveedor + ":", kn.AS_DataRequest(proveedor, DBNull.Value));
    }

    [Fact]
    public void GetParamsRowRequestYExecute()
    {
        using var kn = Conectado();
        object owner = "";
        kn.AS_ApplyUpdates(proveedor, "1", 0, out _, ref owner);
        // AS_GetParams returns the provider's row count, which is 1 here. Each call below
        // overwrites owner with what the server put there.
        Assert.Equal(1, kn.AS_GetParams(proveedor, ref owner));
        Assert.Equal(proveedor, owner);
        Assert.Equal(proveedor + ":fila", kn.AS_RowRequest(proveedor, "fila", 3, ref owner));
        Assert.Equal(3, owner);
        object parametros = "x";
        kn.AS_Execute(proveedor, "borrar", ref parametros, ref owner);
        Assert.Equal(proveedor + ":borrar:x", owner);
    }

    [Fact]
    public void GenericEnviaDBNullComoCadenaVacia()
    {
        using var kn = Conectado();
        Assert.Equal(2, kn.Generic(new object[] { "a", "b" }, out object salida));
        Assert.Equal(new object[] { "b", "a" }, salida);
        // DBNull.Value reaches Generic as a one-item array holding an empty string. So the count
        // is 1, and the reversed output is that single string.
        Assert.Equal(1, kn.Generic(DBNull.Value, out salida));
        Assert.Equal(new object[] { "" }, salida);
    }

    [Fact]
    public void OperacionesDelServidor()
    {
        using var kn = Conectado();
        // The server clock is checked against a two-minute window around the local clock, since
        // the server runs on loopback.
        Assert.InRange(kn.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        kn.ActualizarSalidas("PRG01");
        kn.AsignaEmpresa(new object[] { "EMP1" });
        // These two calls return nothing, so the server's printed log is the only sign that they
        // arrived.
        Assert.True(servidor.Recibio("ActualizarSalidas PRG01"));
        Assert.True(servidor.Recibio("AsignaEmpresa EMP1"));
        // Each program becomes type/user/program?params, which gives "A/ana/nomina?p=1" here.
        kn.BuscarPathProgramaArreglo(new object[] { "nomina" }, "p=1", "A", "ana", out object rutas);
        Assert.Equal(new object[] { "A/ana/nomina?p=1" }, rutas);
        Assert.Equal(3, kn.GenerarRMT(new object[] { 1, 2, 3 }));
        // The test server returns each item upper-cased, and the result is the number of items.
        Assert.Equal(1, kn.EjecutarSQL(new object[] { "select 1" }, out object filas, out string error));
        Assert.Equal(new object[] { "SELECT 1" }, filas);
        Assert.Equal("", error);
    }

    [Fact]
    public void DisposeCierraElCanal()
    {
        var kn = Conectado();
        // After Dispose, the client does not reopen the channel. It reports the channel's
        // ObjectDisposedException inside a COMException.
        kn.Dispose();
        var ex = Assert.Throws<COMException>(() => kn.BuscarFechaServidor());
        Assert.Contains("ObjectDisposedException", ex.Message);
    }
}
