/*
 * Checks how the KNmDssin client behaves when the server goes away. For some calls it reconnects,
 * logs in again and repeats the call; for others it fails with the inactivity message and does not
 * reconnect. Each test instance starts its own Servidor and a client logged in against it, and
 * Dispose stops both. Calls that change data must not run twice. To check this, a Relevo holds
 * back the replies until the channel times out, after the server has already run the call.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmDssinBD;
using Xunit;

// Restarts its own stand-in server, so it cannot disturb the other tests.
public class ReconexionTests : IDisposable
{
    readonly Servidor servidor = new Servidor();
    readonly KNmDssin kn = new KNmDssin();

    public ReconexionTests()
    {
        kn.Set_Appserver(servidor.Direccion, "KNmDssin");
        kn.ProgramLogin(new object[] { "ana", "clave" }, out _, out _);
    }

    public void Dispose()
    {
        kn.Dispose();
        servidor.Dispose();
    }

    /// <summary>
    /// The restart clears Lineas, so index 0 is the server's opening line. The next two lines must
    /// be the client's fresh login and then the repeated call, with nothing in between. Recibio is
    /// awaited first because printed lines can lag behind the reply.
    /// </summary>
    void ReintentaTrasReiniciar(string operacion, Func<object> llamada, object esperado)
    {
        servidor.Reiniciar();
        Assert.Equal(esperado, llamada());
        Assert.True(servidor.Recibio(operacion));
        lock (servidor.Lineas) Assert.Equal(new[] { "ProgramLogin", operacion }, servidor.Lineas.GetRange(1, 2));
    }

    [Fact]
    public void LlamadasQueReintentanReconectanYVuelvenAEntrar()
    {
        object owner = "", parametros = "";
        // Every restart begins with empty tables, so reads give "" or 0 even after the earlier
        // updates.
        ReintentaTrasReiniciar("AS_ApplyUpdates", () => kn.AS_ApplyUpdates("T", "1;Ana", 0, out _, ref owner), DBNull.Value);
        ReintentaTrasReiniciar("AS_GetRecords", () => kn.AS_GetRecords("T", -1, out _, 0, "", ref parametros, ref owner), "");
        ReintentaTrasReiniciar("AS_DataRequest", () => kn.AS_DataRequest("T", new object[] { "a" }), "T:a");
        ReintentaTrasReiniciar("AS_GetProviderNames", () => kn.AS_GetProviderNames(), "");
        ReintentaTrasReiniciar("AS_GetParams", () => kn.AS_GetParams("T", ref owner), 0);
        ReintentaTrasReiniciar("AS_RowRequest", () => kn.AS_RowRequest("T", "f", 1, ref owner), "T:f");
        ReintentaTrasReiniciar("EjecutarSQL", () => kn.EjecutarSQL(new object[] { "a" }, out _, out _), 1);
    }

    // The replies are held back past the channel's timeout, after the server has carried out the call.
    [Fact]
    public void LlamadasQueModificanNoSeReenvianTrasTiempoAgotado()
    {
        using var relevo = new Relevo(servidor.Puerto);
        using var lento = new KNmDssin();
        lento.Set_Appserver(relevo.Direccion, "KNmDssin");
        lento.ProgramLogin(new object[] { "ana", "clave" }, out _, out _);
        object owner = "";
        NoReenviaTrasTiempoAgotado(lento, relevo, "AS_ApplyUpdates", () => lento.AS_ApplyUpdates("T", "1;Ana", 0, out _, ref owner));
        NoReenviaTrasTiempoAgotado(lento, relevo, "EjecutarSQL", () => lento.EjecutarSQL(new object[] { "a" }, out _, out _));
    }

    void NoReenviaTrasTiempoAgotado(KNmDssin lento, Relevo relevo, string operacion, Action llamada)
    {
        // The client's private field com is read by reflection to cut the channel timeout to 1 s.
        // Renaming that field breaks this test.
        var canal = (IContextChannel)typeof(KNmDssin).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lento);
        canal.OperationTimeout = TimeSpan.FromSeconds(1);
        lock (servidor.Lineas) servidor.Lineas.Clear();
        // A 3 s hold is longer than the 1 s timeout, so the client gives up while the server has
        // already run the call.
        relevo.Retener(TimeSpan.FromSeconds(3));
        var ex = Assert.Throws<COMException>(llamada);
        Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
        Assert.True(servidor.Recibio("ProgramLogin"));
        // Exactly one copy of the operation, then one login. The client logs in again after the
        // timeout but does not resend the call.
        lock (servidor.Lineas) Assert.Equal(new[] { operacion, "ProgramLogin" }, servidor.Lineas);
    }

    [Fact]
    public void LlamadasQueNoReintentanFallanTrasReiniciar()
    {
        servidor.Reiniciar();
        // BuscarFechaServidor is not retried. The dropped connection reaches the caller as the
        // inactivity message.
        var ex = Assert.Throws<COMException>(() => kn.BuscarFechaServidor());
        Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
        object parametros = "", owner = "";
        Assert.Throws<COMException>(() => kn.AS_Execute("T", "x", ref parametros, ref owner));
        Assert.Throws<COMException>(() => kn.Generic(new object[] { "a" }, out _));
        // The faulted channel is aborted, not closed, when the test disposes the client.
        lock (servidor.Lineas)
        {
            // Neither the later calls nor a new login reached the restarted server, so the client
            // did not reconnect on its own.
            Assert.DoesNotContain("AS_Execute", servidor.Lineas);
            Assert.DoesNotContain("ProgramLogin", servidor.Lineas);
        }
    }
}
