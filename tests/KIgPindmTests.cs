using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KIgPindmBD;
using Xunit;

namespace KIgPindmBD.Tests
{
    /// <summary>
    /// Each test calls KIgPindm as the host does, against the stand-in server on this class's own port.
    /// </summary>
    public class KIgPindmTests : IDisposable
    {
        /// <summary>
        /// The port is freed by Dispose before the next test's constructor opens it again.
        /// </summary>
        const string Direccion = "net.tcp://127.0.0.1:8524/KIgPindmWCF";
        /// <summary>
        /// A field initializer, so it runs once per test and the host is open before any test body.
        /// </summary>
        ServiceHost host = AppServer.AppServerStandIn.Abrir(Direccion);

        public void Dispose()
        {
            // Aborts whichever host is current, including the one
            // DroppedSession_ReconnectsLogsInAndRetries opens in place of this one.
            host.Abort();
        }

        static KIgPindm Conectar(string usuario)
        {
            KIgPindm servidor = new KIgPindm();
            servidor.Set_Appserver("PRUEBA", usuario);
            object dataOut;
            string error;
            servidor.ProgramLogin(new object[] { usuario }, out dataOut, out error);
            return servidor;
        }

        /// <summary>
        /// Takes the stand-in's console and holds it for 4 s on each line of one operation, longer
        /// than the client's 3 s sendTimeout, so the reply times out after the server has run the call.
        /// </summary>
        class ConsolaLenta : StringWriter
        {
            /// <summary>
            /// Initialized before the constructor body calls SetOut, so this holds the console that
            /// was active before and Dispose puts it back.
            /// </summary>
            TextWriter consola = Console.Out;
            string operacion;

            public ConsolaLenta(string operacion)
            {
                this.operacion = operacion;
                Console.SetOut(this);
            }

            public override void WriteLine(string value)
            {
                base.WriteLine(value);
                if (value.StartsWith(operacion))
                {
                    Thread.Sleep(4000);
                }
            }

            /// <summary>
            /// The captured text is still read inside each using block, before the console is
            /// restored.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                Console.SetOut(consola);
            }
        }

        [Fact]
        public void ProgramLogin_ReturnsServerResultAndError()
        {
            KIgPindm servidor = new KIgPindm();
            servidor.Set_Appserver("PRUEBA", "ana");
            object dataOut;
            string error;

            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal("", error);

            Assert.Equal(1, servidor.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no válido", error);
        }

        [Fact]
        public void AS_GetRecords_SendsDBNullParamsAndNullCommandAsEmpty()
        {
            KIgPindm servidor = Conectar("ana");
            int recsOut;
            object parametros = DBNull.Value;
            object ownerData = null;

            // DBNull Params and a null CommandText go out as [""] and "".
            object resultado = servidor.AS_GetRecords("P1", 5, out recsOut, 0, null, ref parametros, ref ownerData);

            Assert.Equal(new object[] { "P1", "", new object[] { "" } }, resultado);
            Assert.Equal(5, recsOut);
            // Params comes back as "" in both cases, whatever was sent.
            Assert.Equal("", parametros);

            parametros = new object[] { "x" };
            resultado = servidor.AS_GetRecords("P1", 5, out recsOut, 0, "SELECT", ref parametros, ref ownerData);
            Assert.Equal(new object[] { "P1", "SELECT", new object[] { "x" } }, resultado);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_ApplyUpdates_NullResultBecomesDBNull()
        {
            KIgPindm servidor = Conectar("ana");
            int errorCount;
            object ownerData = "cliente";

            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("P1", null, 3, out errorCount, ref ownerData));
            Assert.Equal(3, errorCount);
            Assert.Equal("P1", ownerData);

            servidor = Conectar("ana");
            using (ConsolaLenta salida = new ConsolaLenta("AS_ApplyUpdates("))
            {
                // The message is the exception type name joined directly to the Spanish text, with
                // no space between them.
                COMException error = Assert.Throws<COMException>(() => servidor.AS_ApplyUpdates("P1", "delta", 3, out errorCount, ref ownerData));
                Assert.Equal("System.TimeoutExceptionEl tiempo de inactividad ha sido superado, por favor ingrese nuevamente", error.Message);
                // Exactly one server line for the operation shows the server ran the call once and
                // no second attempt reached it after the timeout.
                Assert.Single(salida.ToString().Split('\n'), linea => linea.StartsWith("AS_ApplyUpdates("));
            }
        }

        [Fact]
        public void AS_DataRequest_SendsDBNullAsEmptyArray()
        {
            KIgPindm servidor = Conectar("ana");

            // DBNull Data arrives as [""], as the echo shows.
            Assert.Equal(new object[] { "P1", new object[] { "" } }, servidor.AS_DataRequest("P1", DBNull.Value));
        }

        [Fact]
        public void ProviderReads_ReachTheServer()
        {
            KIgPindm servidor = Conectar("ana");
            object ownerData = new object[] { "o" };

            Assert.Equal(new object[] { "P1", new object[] { "o" } }, servidor.AS_GetParams("P1", ref ownerData));
            Assert.Equal(new object[] { "P2", "fila", 2 }, servidor.AS_RowRequest("P2", "fila", 2, ref ownerData));
            // Each session keeps its own provider list in order of first use, so P1 from GetParams
            // and P2 from RowRequest give "P1,P2".
            Assert.Equal("P1,P2", servidor.AS_GetProviderNames());
        }

        [Fact]
        public void AS_Execute_ArrayParamsAndOwnerDataComeBack()
        {
            KIgPindm servidor = Conectar("ana");
            object parametros = new object[] { "P1", 42 };
            object ownerData = new object[] { "o" };

            servidor.AS_Execute("P1", "UPDATE", ref parametros, ref ownerData);

            Assert.Equal(new object[] { "P1", 42 }, parametros);
            Assert.Equal(new object[] { "o" }, ownerData);
        }

        [Fact]
        public void Generic_SendsDBNullAsEmptyArray()
        {
            KIgPindm servidor = Conectar("ana");
            object dataOut;

            Assert.Equal(1, servidor.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsServerDate()
        {
            KIgPindm servidor = Conectar("ana");

            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresa_ReachTheServer()
        {
            KIgPindm servidor = Conectar("ana");
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try
            {
                servidor.ActualizarSalidas("PRG01");
                servidor.AsignaEmpresa(new object[] { "EMP7" });
            }
            finally
            {
                Console.SetOut(consola);
            }

            Assert.Contains("ActualizarSalidas(PRG01)", salida.ToString());
            Assert.Contains("AsignaEmpresa(EMP7)", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_SendsAllInputs()
        {
            KIgPindm servidor = Conectar("ana");
            object dataOut;

            servidor.BuscarPathProgramaArreglo(new object[] { "PRG01" }, "p", "A", "ana", out dataOut);
            Assert.Equal(new object[] { new object[] { "PRG01" }, "p", "A", "ana" }, dataOut);

            // A string where an array is expected fails inside KIgPindm with InvalidCastException,
            // and that type name appears in the COMException message.
            COMException error = Assert.Throws<COMException>(() => servidor.BuscarPathProgramaArreglo("PRG01", "p", "A", "ana", out dataOut));
            Assert.Contains("System.InvalidCastException", error.Message);
        }

        [Fact]
        public void GenerarRMT_ReturnsServerResult()
        {
            KIgPindm servidor = Conectar("ana");

            Assert.Equal(2, servidor.GenerarRMT(new object[] { "a", "b" }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsServerResult()
        {
            KIgPindm servidor = Conectar("ana");
            object dataOut;
            string error;

            Assert.Equal(1, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            Assert.Equal("", error);

            // The timeout case uses a freshly logged-in object.
            servidor = Conectar("ana");
            using (ConsolaLenta salida = new ConsolaLenta("EjecutarSQL("))
            {
                COMException demora = Assert.Throws<COMException>(() => servidor.EjecutarSQL(new object[] { "UPDATE t" }, out dataOut, out error));
                // Here the type name and the text are separated by two spaces, unlike the
                // AS_ApplyUpdates message.
                Assert.Equal("System.TimeoutException  El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", demora.Message);
                Assert.Single(salida.ToString().Split('\n'), linea => linea.StartsWith("EjecutarSQL("));
            }
        }

        [Fact]
        public void ServerFault_ComesBackAsCOMExceptionWithItsText()
        {
            KIgPindm servidor = new KIgPindm();
            servidor.Set_Appserver("PRUEBA", "ana");
            object dataOut;

            COMException error = Assert.Throws<COMException>(() => servidor.Generic(new object[] { "x" }, out dataOut));
            Assert.Equal("Generic: la sesión no ha hecho login", error.Message);
        }

        [Fact]
        public void DroppedSession_ReconnectsLogsInAndRetries()
        {
            // Both objects log in before the restart, one with a valid user and one whose login is
            // rejected.
            KIgPindm registros = Conectar("ana");
            KIgPindm rechazado = Conectar("");
            host.Close();
            host = AppServer.AppServerStandIn.Abrir(Direccion);
            int recsOut;
            object parametros = new object[] { "x" };
            object ownerData = null;

            // This result can only come back if the client opened a new session and logged in
            // again as "ana" before repeating the call.
            Assert.Equal(new object[] { "P1", "SELECT", new object[] { "x" } },
                registros.AS_GetRecords("P1", 1, out recsOut, 0, "SELECT", ref parametros, ref ownerData));

            COMException rechazo = Assert.Throws<COMException>(() => rechazado.AS_GetRecords("P1", 1, out recsOut, 0, "SELECT", ref parametros, ref ownerData));
            // For the empty user the repeated login fails again, and its error text becomes the
            // COMException message.
            Assert.Equal("Usuario no válido", rechazo.Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            KIgPindm servidor = Conectar("ana");
            servidor.Dispose();

            // After Dispose the call fails, and the failure still surfaces as COMException.
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }
    }
}
