/*
 * Drives KNmCtInc against the server that the StandIn fixture runs, which is created once and
 * shared by every test in the class. Each test opens its own client with Connect or Login and
 * disposes it, but all clients reach one in-memory SQLite database, so tables and rows left by one
 * test stay visible to later ones; each test that creates a table uses a name no other test uses.
 * The last test restarts the server, which empties that database.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmCtIncBD.Tests
{
    public class KNmCtIncTests : IClassFixture<StandIn>
    {
        readonly StandIn standIn;
        /// <summary>
        /// Never assigned, so every OwnerData argument passed by ref is null.
        /// </summary>
        object none;

        public KNmCtIncTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        /// <summary>
        /// Returns a client that points at the fixture's port but is not logged in; callers dispose
        /// it with using.
        /// </summary>
        KNmCtInc Connect()
        {
            var server = new KNmCtInc();
            server.Set_Appserver("localhost", standIn.Port);
            return server;
        }

        /// <summary>
        /// Ignores the login's result and error; the server-side user it sets is what
        /// ActualizarSalidas and Generic report later.
        /// </summary>
        KNmCtInc Login()
        {
            var server = Connect();
            server.ProgramLogin(new object[] { "marta" }, out _, out _);
            return server;
        }

        /// <summary>
        /// Asserting a 0 result here makes a failing statement fail the test at this call, not at a
        /// later cast; each returned row is itself an object[].
        /// </summary>
        object[] Rows(KNmCtInc server, string sql)
        {
            Assert.Equal(0, server.EjecutarSQL(new object[] { sql }, out object rows, out _));
            return (object[])rows;
        }

        /// <summary>
        /// AS_Execute returns nothing, so a failing statement shows up only as an exception, as the
        /// fault test below relies on.
        /// </summary>
        void Execute(KNmCtInc server, string sql)
        {
            object parameters = null;
            server.AS_Execute("", sql, ref parameters, ref none);
        }

        [Fact]
        public void ProgramLoginGivesZeroAndTheDataForAUserAndOneWithTheServersMessageForNone()
        {
            using var server = Connect();
            using var other = Connect();
            // The server hands pDataIN back as the data, so the extra "NOMINA" item returns
            // unchanged next to the user.
            Assert.Equal(0, server.ProgramLogin(new object[] { "marta", "NOMINA" }, out object data, out string error));
            Assert.Equal(new object[] { "marta", "NOMINA" }, (object[])data);
            Assert.Equal("", error);

            // An empty string counts as no user, just like a missing or non-string first item.
            Assert.Equal(1, other.ProgramLogin(new object[] { "" }, out _, out error));
            Assert.Equal("El usuario es obligatorio", error);
        }

        [Fact]
        public void GenericSeesTheCompanyJustAssigned()
        {
            using var server = Login();
            server.AsignaEmpresa(new object[] { "EMP-07" });

            // Generic puts the session's user and company ahead of the items and returns the count
            // of items sent: two items give 2, and the data holds four values.
            Assert.Equal(2, server.Generic(new object[] { "quincena", "12" }, out object data));
            Assert.Equal(new object[] { "marta", "EMP-07", "quincena", "12" }, (object[])data);
            // A result of 1 shows that DBNull.Value reached the server as a one-item array.
            Assert.Equal(1, server.Generic(DBNull.Value, out _));
        }

        [Fact]
        public void BuscarFechaServidorGivesTheServersClock()
        {
            using var server = Login();
            // The clock is read on the server's side, so the check allows a minute either way.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasRecordsTheProgramAndTheLoggedUser()
        {
            using var server = Login();
            server.ActualizarSalidas("NM-LIQ");

            // USUARIO comes from the session's login, not from any argument of ActualizarSalidas.
            Assert.Equal(new object[] { "marta" }, (object[])Assert.Single(Rows(server, "select USUARIO from SALIDAS where PROGRAMA = 'NM-LIQ'")));
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesEachProgramsPathOrNull()
        {
            using var server = Login();
            // EjecutarSQL runs any statement; an insert gives no rows but still returns 0.
            Rows(server, "insert into PROGRAMAS values ('NM-VAC', '/kactus/nm-vac')");

            server.BuscarPathProgramaArreglo(new object[] { "NM-VAC", "NM-NADA" }, "", "A", "marta", out object paths);
            // A program with no PROGRAMAS row gives null, because the lookup falls back to the
            // default of an empty result.
            Assert.Equal(new object[] { "/kactus/nm-vac", null }, (object[])paths);
        }

        [Fact]
        public void GenerarRMTGivesTheCountOfItemsSent()
        {
            using var server = Login();
            Assert.Equal(3, server.GenerarRMT(new object[] { "enero", "febrero", "marzo" }));
        }

        [Fact]
        public void EjecutarSQLGivesTheRowsAndOneWithSQLitesMessageForBadSQL()
        {
            using var server = Login();
            // SQLite returns integer arithmetic as a 64-bit value, so the expected sum is 15L; an
            // int 15 would not be equal.
            Assert.Equal(new object[] { 15L, "horas" }, (object[])Assert.Single(Rows(server, "select 8 + 7, 'horas'")));

            Assert.Equal(1, server.EjecutarSQL(new object[] { "selct 1" }, out _, out string error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void AS_GetRecordsReadsTheRowsThatAS_ExecuteWrote()
        {
            using var server = Login();
            // Both statements run in one AS_Execute call.
            Execute(server, "create table TURNOS(ID, NOMBRE); insert into TURNOS values (1, 'dia'), (2, 'tarde'), (3, 'noche')");
            object parameters = DBNull.Value;

            // Count -1 means all rows, and a null CommandText makes the server read the whole
            // ProviderName table; rows come back in insert order, so rows[1] is (2, 'tarde').
            var rows = (object[])server.AS_GetRecords("TURNOS", -1, out int count, 0, null, ref parameters, ref none);
            Assert.Equal(3, count);
            Assert.Equal(new object[] { 2L, "tarde" }, (object[])rows[1]);

            // With Count 2 only the first two rows come back, and RecsOut counts the rows
            // returned, not the size of the table.
            rows = (object[])server.AS_GetRecords("TURNOS", 2, out count, 0, null, ref parameters, ref none);
            Assert.Equal(2, count);
            Assert.Equal(2, rows.Length);
        }

        [Fact]
        public void AS_ApplyUpdatesInsertsTheDeltaAndCountsTheRowsThatFail()
        {
            using var server = Login();
            Execute(server, "create table CARGOS(CODIGO primary key, NOMBRE not null)");

            // With no failed row the server returns null, which reaches this test as DBNull.Value.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("CARGOS", new object[] { new object[] { 1, "auxiliar" }, new object[] { 2, "jefe" } }, -1, out int errors, ref none));
            Assert.Equal(0, errors);
            Assert.Equal(2, Rows(server, "select * from CARGOS").Length);

            // The null NOMBRE breaks the NOT NULL column, and MaxErrors -1 sets no limit; the
            // failures hold SQLite's message for each row that failed.
            var failures = (object[])server.AS_ApplyUpdates("CARGOS", new object[] { new object[] { 3, null } }, -1, out errors, ref none);
            Assert.Equal(1, errors);
            Assert.Contains("NOT NULL", (string)Assert.Single(failures));
        }

        [Fact]
        public void AS_GetProviderNamesAndAS_GetParamsGiveTheTablesAndColumns()
        {
            using var server = Login();
            Execute(server, "create table BANCOS(CODIGO, CUENTA)");

            Assert.Contains("BANCOS,PROGRAMAS,SALIDAS", (string)server.AS_GetProviderNames());
            // Column names come back in the order the table declares them.
            Assert.Equal(new object[] { "CODIGO", "CUENTA" }, (object[])server.AS_GetParams("BANCOS", ref none));
        }

        [Fact]
        public void AS_RowRequestGivesTheRowByRowidAndAS_DataRequestEchoesTheData()
        {
            using var server = Login();
            Execute(server, "create table SEDES(CIUDAD); insert into SEDES values ('Cali'), ('Pasto')");

            // Rowid 2 is the second row inserted into a new table, 'Pasto'.
            Assert.Equal(new object[] { "Pasto" }, (object[])server.AS_RowRequest("SEDES", 2, 0, ref none));
            // AS_DataRequest on the server echoes its Data, so this shows that DBNull.Value
            // arrived as one empty string.
            Assert.Equal(new object[] { "" }, (object[])server.AS_DataRequest("SEDES", DBNull.Value));
        }

        [Fact]
        public void ACallAfterDisposeThrowsCOMException()
        {
            var server = Login();
            server.Dispose();

            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }

        [Fact]
        public void AServerFaultReachesTheCallerAsCOMExceptionWithItsMessage()
        {
            using var server = Login();
            // The misspelled "crate" makes SQLite throw inside AS_Execute, and the caller gets
            // that message inside a COMException.
            Assert.Contains("syntax error", Assert.Throws<COMException>(() => Execute(server, "crate table X(A)")).Message);
        }

        [Fact]
        public void ALostConnectionIsRestoredWithTheFirstLogin()
        {
            using var server = Login();
            // Restarting ends every session and empties the in-memory database, but keeps the same
            // port.
            standIn.Restart();

            Assert.Equal(new object[] { "hola" }, (object[])Assert.Single(Rows(server, "select 'hola'")));
            server.Generic(new object[0], out object data);
            // Only ProgramLogin sets the session's user, so "marta" here shows that the client
            // logged in again on the new server.
            Assert.Equal("marta", ((object[])data)[0]);
        }
    }
}
