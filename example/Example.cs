// Does the Delphi client's part: creates KNmCerla, logs in and calls each member once.
// Arguments: host port user company program provider sql
using System;
using System.Linq;
using System.Text;
using KNmCerlaBD;

class Example
{
    /// <summary>
    /// Formats a result for the console by recursion: object arrays become a bracketed comma list,
    /// byte arrays are decoded as UTF-8 text, DBNull is shown by name, and anything else goes
    /// through Convert.ToString, which gives an empty string for null. For example, new object[] {
    /// "a", new byte[] { 65 } } prints as "[a, A]".
    /// </summary>
    static string Show(object value)
    {
        if (value is object[] items) return "[" + string.Join(", ", items.Select(Show)) + "]";
        if (value is byte[] bytes) return Encoding.UTF8.GetString(bytes);
        if (value is DBNull) return "DBNull";
        return Convert.ToString(value);
    }

    static void Main(string[] args)
    {
        // Needs all seven arguments; with fewer, indexing throws IndexOutOfRangeException before
        // any channel is set up.
        string user = args[2], company = args[3], program = args[4], provider = args[5], sql = args[6];
        var cerla = new KNmCerla();
        cerla.Set_Appserver(args[0], args[1]);
        // The same owner variable is passed by ref to every AS_ call, so any change one call makes
        // to it is what the next call receives.
        object data, owner = user;
        string error;
        int ret = cerla.ProgramLogin(new object[] { user }, out data, out error);
        Console.WriteLine("ProgramLogin: " + ret + " " + Show(data) + " " + error);
        // Every later member runs only when ProgramLogin returned 0; on any other code only the
        // login line is printed.
        if (ret == 0)
        {
            cerla.AsignaEmpresa(new object[] { company });
            Console.WriteLine("AsignaEmpresa: " + company);
            Console.WriteLine("Generic: " + cerla.Generic(new object[] { program, sql }, out data) + " " + Show(data));
            Console.WriteLine("BuscarFechaServidor: " + cerla.BuscarFechaServidor());
            cerla.ActualizarSalidas(program);
            Console.WriteLine("ActualizarSalidas: " + program);
            cerla.BuscarPathProgramaArreglo(new object[] { program }, sql, "A", user, out data);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(data));
            Console.WriteLine("GenerarRMT: " + cerla.GenerarRMT(new object[] { program, company }));
            Console.WriteLine("EjecutarSQL: " + cerla.EjecutarSQL(new object[] { sql }, out data, out error) + " " + Show(data) + " " + error);
            int count;
            // The delta is just the program and company joined by a space as UTF-8 bytes, so Show
            // can print it back as readable text.
            var delta = Encoding.UTF8.GetBytes(program + " " + company);
            Console.WriteLine("AS_ApplyUpdates: " + Show(cerla.AS_ApplyUpdates(provider, delta, 0, out count, ref owner)) + " errors " + count);
            // AS_GetRecords starts with DBNull as its parameters; the variable is reused and reset
            // to the company before AS_Execute.
            object parameters = DBNull.Value;
            Console.WriteLine("AS_GetRecords: " + Show(cerla.AS_GetRecords(provider, -1, out count, 0, null, ref parameters, ref owner)) + " records " + count);
            Console.WriteLine("AS_GetProviderNames: " + Show(cerla.AS_GetProviderNames()));
            Console.WriteLine("AS_GetParams: " + Show(cerla.AS_GetParams(provider, ref owner)));
            Console.WriteLine("AS_RowRequest: " + Show(cerla.AS_RowRequest(provider, program, 1, ref owner)));
            Console.WriteLine("AS_DataRequest: " + Show(cerla.AS_DataRequest(provider, new object[] { sql })));
            parameters = company;
            // AS_Execute returns nothing, so its answer is read from the parameters variable it
            // updates by ref.
            cerla.AS_Execute(provider, sql, ref parameters, ref owner);
            Console.WriteLine("AS_Execute: " + Show(parameters));
        }
        // Reached whether or not the login succeeded, but skipped if any call above throws.
        cerla.Dispose();
    }
}
