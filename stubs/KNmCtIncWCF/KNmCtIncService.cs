// Stand-in for the payroll app server: each session keeps its user and company; all
// sessions share one in-memory SQLite database holding SALIDAS and PROGRAMAS.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmCtIncBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KNmCtIncWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    class KNmCtIncService : IKNmCtIncWCF
    {
        static readonly SqliteConnection Database = Open();
        object user;
        object company;

        static SqliteConnection Open()
        {
            var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            new SqliteCommand("create table SALIDAS(PROGRAMA, USUARIO); create table PROGRAMAS(PROGRAMA, RUTA)", connection).ExecuteNonQuery();
            return connection;
        }

        // Runs sql with @p0, @p1... bound to args; returns its rows, each an object[] with DB nulls as null.
        static object[] Query(string sql, params object[] args)
        {
            lock (Database)
            {
                var command = new SqliteCommand(sql, Database);
                for (int i = 0; i < args.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, args[i]);
                var rows = new List<object>();
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row.Select(value => value is DBNull ? null : value).ToArray());
                    }
                return rows.ToArray();
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = pDataIN;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "El usuario es obligatorio";
                return 1;
            }
            user = pDataIN[0];
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN) { company = pDataIN[0]; }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor() { return DateTime.Now; }

        public void ActualizarSalidas(string pStCodProg)
        {
            Query("insert into SALIDAS values (@p0, @p1)", pStCodProg, user);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(program => Query("select RUTA from PROGRAMAS where PROGRAMA = @p0", program).Select(row => ((object[])row)[0]).FirstOrDefault()).ToArray();
        }

        public int GenerarRMT(object[] pDataIN) { return pDataIN.Length; }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = "";
            try
            {
                pDataOUT = Query((string)pDataIN[0]);
                return 0;
            }
            catch (SqliteException e)
            {
                pDataOUT = null;
                pStError = e.Message;
                return 1;
            }
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", Query("select name from sqlite_master where type = 'table' order by name").Select(row => ((object[])row)[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Query("select name from pragma_table_info(@p0)", ProviderName).Select(row => ((object[])row)[0]).ToArray();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var rows = Query(string.IsNullOrEmpty(CommandText) ? "select * from " + ProviderName : CommandText);
            if (Count != -1)
                rows = rows.Take(Count).ToArray();
            RecsOut = rows.Length;
            return rows;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Query(CommandText);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            var errors = new List<object>();
            foreach (object[] row in (object[])Delta)
            {
                try
                {
                    Query("insert into " + ProviderName + " values (" + string.Join(", ", row.Select((value, i) => "@p" + i)) + ")", row);
                }
                catch (SqliteException e)
                {
                    errors.Add(e.Message);
                    if (MaxErrors != -1 && errors.Count > MaxErrors)
                        break;
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : errors.ToArray();
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Query("select * from " + ProviderName + " where rowid = @p0", Row).FirstOrDefault();
        }

        public object AS_DataRequest(string ProviderName, object[] Data) { return Data; }
    }
}
