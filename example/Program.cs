// What a desktop client does with KNmDssin: KNmDssinExample HOST:PORT PATH USER PASSWORD
using System;
using KNmDssinBD;

using (var kn = new KNmDssin())
{
    kn.Set_Appserver(args[0], args[1]);
    // A result of 1 means the login was refused, and error holds the reason. The program then
    // exits with code 1 instead of the 0 at the end.
    int res = kn.ProgramLogin(new object[] { args[2], args[3] }, out object datosLogin, out string error);
    Console.WriteLine($"ProgramLogin: {res} {error}");
    if (res == 1)
        return 1;

    object owner = "";
    kn.AS_ApplyUpdates("Empleados", "1;Ana;Bogota", 0, out int errores, ref owner);
    Console.WriteLine($"AS_ApplyUpdates: errores {errores}");
    object parametros = DBNull.Value;
    // A Count of -1 asks for every row. Both owner and parametros are passed by ref, so the call
    // may replace either of them.
    object filas = kn.AS_GetRecords("Empleados", -1, out int registros, 0, null, ref parametros, ref owner);
    Console.WriteLine($"AS_GetRecords: {registros} registros\n{filas}");
    Console.WriteLine($"AS_GetProviderNames: {kn.AS_GetProviderNames()}");
    Console.WriteLine($"BuscarFechaServidor: {kn.BuscarFechaServidor()}");
}
return 0;
