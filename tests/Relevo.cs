using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

// Passes connections on to the stand-in server. Retener holds back the server's replies, for a
// while, on the connections open at that moment, as a slow network would. A client's closing is
// passed on only at the end, as Mono's server can miss a connection that opens while another closes.
public sealed class Relevo : IDisposable
{
    readonly TcpListener escucha;
    readonly List<DateTime[]> retenidas = new List<DateTime[]>();
    readonly List<TcpClient> servidores = new List<TcpClient>();

    // It takes the server's port on another loopback address, as the server checks the port it is called on.
    public Relevo(int puerto)
    {
        escucha = new TcpListener(IPAddress.Parse("127.0.0.2"), puerto);
        escucha.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var cliente = await escucha.AcceptTcpClientAsync();
                var servidor = new TcpClient();
                await servidor.ConnectAsync(IPAddress.Loopback, puerto);
                var hasta = new DateTime[1];
                lock (retenidas)
                {
                    retenidas.Add(hasta);
                    servidores.Add(servidor);
                }
                _ = Copiar(cliente, servidor, new DateTime[1]);
                _ = Copiar(servidor, cliente, hasta).ContinueWith(_ => cliente.Close());
            }
        });
    }

    public string Direccion => "127.0.0.2:" + ((IPEndPoint)escucha.LocalEndpoint).Port;

    public void Retener(TimeSpan tiempo)
    {
        lock (retenidas)
            foreach (var hasta in retenidas) hasta[0] = DateTime.Now + tiempo;
    }

    static async Task Copiar(TcpClient de, TcpClient a, DateTime[] hasta)
    {
        var datos = new byte[8192];
        try
        {
            for (int n; (n = await de.GetStream().ReadAsync(datos)) > 0;)
            {
                var espera = hasta[0] - DateTime.Now;
                if (espera > TimeSpan.Zero) await Task.Delay(espera);
                await a.GetStream().WriteAsync(datos.AsMemory(0, n));
            }
        }
        catch (Exception) { }
    }

    public void Dispose()
    {
        escucha.Stop();
        lock (retenidas) servidores.ForEach(servidor => servidor.Close());
    }
}
