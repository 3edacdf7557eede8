/*
 * xUnit tests drive a KGnAplad client against the in-memory server that StandIn runs under mono,
 * checking both the values each call returns and the errors it reports. KGnApladTests share one
 * StandIn process for the whole class through IClassFixture, so rows written by one test stay
 * visible to the others. ReconnectTests owns its own StandIn, because it restarts the process
 * between calls to drop the client's channel and uses StandIn.TimeOut to force a call to time out.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KGnApladBD.Tests
{
    public class KGnApladTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// Must equal the text of the server's login fault exactly, because the test before login
        /// compares the exception's Message with Equals.
        /// </summary>
        const String NotLoggedIn = "No ha ingresado: llame primero a ProgramLogin";
        readonly StandIn standIn;

        public KGnApladTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        [Fact]
        public void ProgramLogin_AcceptsTheUserRefusesAWrongPasswordAndReportsNoServer()
        {
            KGnAplad server = new KGnAplad();
            server.Set_Appserver("localhost", standIn.Port.ToString());
            Assert.Equal(0, server.ProgramLogin(new Object[] { StandIn.User, StandIn.Password }, out Object data, out String error));
            Assert.Equal(new Object[] { StandIn.User }, data);
            Assert.Equal(1, server.ProgramLogin(new Object[] { StandIn.User, "otra" }, out data, out error));
            Assert.Equal("Usuario o clave no valido", error);

            // FreePort releases the port before returning, so nothing listens there. The test then
            // expects ProgramLogin to return 0 and to report the failure only through a non-empty
            // error.
            server.Set_Appserver("localhost", StandIn.FreePort().ToString());
            Assert.Equal(0, server.ProgramLogin(new Object[] { StandIn.User, StandIn.Password }, out data, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void ProviderRows_AreAppliedReadNamedAndFound()
        {
            KGnAplad server = standIn.Login();
            Object owner = "";
            Object result = server.AS_ApplyUpdates("Clientes", new Object[] { new Object[] { "1", "Ana" }, new Object[] { "2", "Luis" } }, 0, out int errors, ref owner);
            // The server's AS_ApplyUpdates returns null, and the client is expected to hand that
            // back as DBNull.Value.
            Assert.Equal(DBNull.Value, result);
            Assert.Equal(0, errors);

            Object parameters = DBNull.Value;
            // With Count -1 the server skips Take and returns every row. The exact match holds
            // only while no other test in this class writes to "Clientes".
            Object records = server.AS_GetRecords("Clientes", -1, out int count, 0, null, ref parameters, ref owner);
            Assert.Equal(new Object[] { new Object[] { "1", "Ana" }, new Object[] { "2", "Luis" } }, records);
            Assert.Equal(2, count);
            // Params was sent as DBNull and is expected back as an empty string.
            Assert.Equal("", parameters);

            Assert.Contains("Clientes", ((String)server.AS_GetProviderNames()).Split(','));
            // AS_RowRequest returns the first row whose first column equals Row, so "2" selects
            // the second row.
            Assert.Equal(new Object[] { "2", "Luis" }, server.AS_RowRequest("Clientes", "2", 0, ref owner));
        }

        [Fact]
        public void Execute_KeepsParamsAndDataRequestSendsDBNullAsEmpty()
        {
            KGnAplad server = standIn.Login();
            Object parameters = new Object[] { "desde", 5 };
            Object owner = "";
            server.AS_Execute("Ventas", "select", ref parameters, ref owner);
            Assert.Equal(new Object[] { "desde", 5 }, server.AS_GetParams("Ventas", ref owner));
            // The server echoes Data, so this shows that the client sends DBNull as a one-element
            // array holding "".
            Assert.Equal(new Object[] { "" }, server.AS_DataRequest("Ventas", DBNull.Value));
        }

        [Fact]
        public void Generic_GivesItsInputBackAndSendsDBNullAsEmpty()
        {
            KGnAplad server = standIn.Login();
            Assert.Equal(2, server.Generic(new Object[] { "a", 1 }, out Object data));
            Assert.Equal(new Object[] { "a", 1 }, data);
            // Sending DBNull as {""} makes the server's returned length 1.
            Assert.Equal(1, server.Generic(DBNull.Value, out data));
            Assert.Equal(new Object[] { "" }, data);
        }

        [Fact]
        public void ServerCalls_AnswerAndStoreWhatTheyAreGiven()
        {
            KGnAplad server = standIn.Login();
            // The one-minute window on each side absorbs the gap between the server process
            // reading its clock and the test reading its own.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            server.BuscarPathProgramaArreglo(new Object[] { "nomina", "ventas" }, "-x", "A", StandIn.User, out Object paths);
            Assert.Equal(new Object[] { "nomina -x", "ventas -x" }, paths);

            server.ActualizarSalidas("P01");
            int rmt = server.GenerarRMT(new Object[] { "r1" });
            // GenerarRMT returns its provider's row count after appending. Because of that, two
            // calls in a row differ by one, whatever earlier tests stored.
            Assert.Equal(rmt + 1, server.GenerarRMT(new Object[] { "r2" }));
            server.AsignaEmpresa(new Object[] { "E9" });
            Object parameters = DBNull.Value, owner = "";
            // The test uses Contains, not Equal, because the shared server may already hold rows
            // from other tests under these provider names.
            Assert.Contains(new Object[] { "P01" }, (Object[])server.AS_GetRecords("ActualizarSalidas", -1, out _, 0, "", ref parameters, ref owner));
            Assert.Contains(new Object[] { "r2" }, (Object[])server.AS_GetRecords("GenerarRMT", -1, out _, 0, "", ref parameters, ref owner));
            Assert.Contains(new Object[] { "E9" }, (Object[])server.AS_GetRecords("AsignaEmpresa", -1, out _, 0, "", ref parameters, ref owner));
        }

        [Fact]
        public void EjecutarSQL_GivesTheStatementBackOrRefusesAnEmptyOne()
        {
            KGnAplad server = standIn.Login();
            Assert.Equal(0, server.EjecutarSQL(new Object[] { "select 1" }, out Object data, out String error));
            Assert.Equal(new Object[] { "select 1" }, data);
            Assert.Equal("", error);
            Assert.Equal(1, server.EjecutarSQL(new Object[] { "" }, out data, out error));
            Assert.Equal("No hay sentencia que ejecutar", error);
        }

        [Fact]
        public void CallBeforeLogin_ReachesTheCallerAsCOMExceptionWithTheFaultText()
        {
            KGnAplad server = new KGnAplad();
            server.Set_Appserver("localhost", standIn.Port.ToString());
            // The client has not logged in, and the server's fault is expected to reach the caller
            // as COMException carrying the fault text.
            COMException error = Assert.Throws<COMException>(() => server.Generic(new Object[] { "a" }, out _));
            Assert.Equal(NotLoggedIn, error.Message);
        }

        [Fact]
        public void Dispose_ReleasesTheChannel()
        {
            KGnAplad server = standIn.Login();
            server.Dispose();
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }
    }

    /// <summary>
    /// There is no class fixture here, because restarting the process would break the shared server
    /// that the other tests rely on.
    /// </summary>
    public class ReconnectTests
    {
        [Fact]
        public void DroppedChannel_IsRebuiltAndLoggedInAgainByTheRetryingCalls()
        {
            using StandIn standIn = new StandIn();
            KGnAplad server = standIn.Login();
            Object parameters = DBNull.Value, owner = "";

            // Start kills the process and starts a fresh one on the same port, with empty rows and
            // no logged-in session. The read is then expected to succeed with an empty array, so
            // the client must rebuild the channel and log in again.
            standIn.Start(StandIn.Password);
            Assert.Equal(new Object[0], server.AS_GetRecords("Clientes", -1, out _, 0, "", ref parameters, ref owner));
            // A write that times out may have been done already: it is not sent again.
            StandIn.TimeOut(server);
            // TimeOut sets a 1 ms OperationTimeout on the client's private "com" channel, so this
            // write times out and is expected to throw.
            Assert.Throws<COMException>(() => server.AS_ApplyUpdates("Clientes", new Object[] { new Object[] { "1", "Ana" } }, 0, out _, ref owner));
            standIn.Start(StandIn.Password);
            Assert.Equal(0, server.EjecutarSQL(new Object[] { "select 1" }, out _, out _));
            StandIn.TimeOut(server);
            // After a restart "select 1" succeeds, but once timed out this "insert" is expected to
            // throw rather than be retried.
            Assert.Throws<COMException>(() => server.EjecutarSQL(new Object[] { "insert" }, out _, out _));

            standIn.Start(StandIn.Password);
            // After a restart Generic is expected to fail with the inactivity message, unlike
            // AS_GetRecords and EjecutarSQL above.
            COMException dropped = Assert.Throws<COMException>(() => server.Generic(new Object[] { "a" }, out _));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", dropped.Message);

            // The new process expects a different password, so the automatic login fails. Its
            // error text is expected as the exception message.
            standIn.Start("otra");
            COMException refused = Assert.Throws<COMException>(() => server.AS_GetRecords("Clientes", -1, out _, 0, "", ref parameters, ref owner));
            Assert.Equal("Usuario o clave no valido", refused.Message);
        }
    }
}
