/*
 * Runs the server for the tests as a child mono process and records every line it prints, so tests
 * can check which operations arrived. The constructor picks a free port once and keeps it.
 * Reiniciar can therefore restart the process on the same address, and existing clients still
 * point at it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// Starts the stand-in application server with mono on a free loopback port and keeps the lines it prints.
public sealed class Servidor : IDisposable
{
    public readonly int Puerto;
    public readonly List<string> Lineas = new List<string>();
    Process proceso;

    public Servidor()
    {
        // Port 0 lets the system choose a free port. The listener stops at once so the server
        // process can bind that port.
        var escucha = new TcpListener(IPAddress.Loopback, 0);
        escucha.Start();
        Puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
        escucha.Stop();
        Iniciar();
    }

    public string Direccion => "127.0.0.1:" + Puerto;

    public void Iniciar()
    {
        var bin = new DirectoryInfo(AppContext.BaseDirectory);
        // Four levels above the test output folder is the repository root. The server build is
        // taken from the same configuration folder, under net48.
        var raiz = bin.Parent.Parent.Parent.Parent.FullName;
        var exe = Path.Combine(raiz, "stubs", "KNmDssinServer", "bin", bin.Parent.Name, "net48", "KNmDssinServer.exe");
        var abierto = new ManualResetEventSlim();
        proceso = new Process { StartInfo = new ProcessStartInfo("mono", exe + " " + Puerto) { RedirectStandardOutput = true } };
        proceso.OutputDataReceived += (s, e) =>
        {
            if (e.Data == null) return;
            lock (Lineas) Lineas.Add(e.Data);
            // Output arrives on another thread, hence the lock. The server's opening line releases
            // the wait.
            if (e.Data.Contains("abierto")) abierto.Set();
        };
        proceso.Start();
        proceso.BeginOutputReadLine();
        if (!abierto.Wait(TimeSpan.FromSeconds(30)))
            throw new Exception("El servidor no abrio: " + exe);
    }

    // The lines arrive through a pipe, maybe after the reply to the call that printed them.
    public bool Recibio(string linea)
    {
        // Polls for about 5 s: up to 100 checks, 50 ms apart.
        for (int i = 0; i < 100; i++, Thread.Sleep(50))
            lock (Lineas)
                if (Lineas.Contains(linea)) return true;
        return false;
    }

    public void Reiniciar()
    {
        Dispose();
        lock (Lineas) Lineas.Clear();
        Iniciar();
    }

    public void Dispose()
    {
        // Kill(true) also ends child processes. Waiting for the exit frees the port before a
        // restart.
        proceso.Kill(true);
        proceso.WaitForExit();
    }
}
