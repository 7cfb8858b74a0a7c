// Stand-in for the application server: the real one is a separate server with its own database and
// is not rebuilt here. It hosts the contract over net.tcp with one session per channel that must log
// in, and hands each call's input back, so the bridge can be run end to end.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KIgPindmBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// Servidor de aplicaciones de prueba: una sesión por canal, que debe hacer login.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerStandIn : IAppServerWcfContract
    {
        string usuario;
        List<string> proveedores = new List<string>();

        /// <summary>
        /// Abre el servidor en la dirección net.tcp dada.
        /// </summary>
        public static ServiceHost Abrir(string direccion)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerStandIn));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IAppServerWcfContract), new NetTcpBinding(SecurityMode.None), direccion);
            KnownTypesOperationBehavior.AplicarKnownTypes(endpoint);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Abrir(args[0]);
            Console.WriteLine("AppServer en " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Escribe la operación y sus datos, y exige una sesión con login.
        /// </summary>
        void Registrar(string operacion, params object[] datos)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", datos.Select(Texto)) + ")");
            if (usuario == null)
            {
                throw new FaultException(operacion + ": la sesión no ha hecho login");
            }
        }

        static string Texto(object dato)
        {
            object[] arreglo = dato as object[];
            return (arreglo == null) ? Convert.ToString(dato) : "[" + string.Join(", ", arreglo.Select(Texto)) + "]";
        }

        void Proveedor(string pStProveedor)
        {
            if (!proveedores.Contains(pStProveedor))
            {
                proveedores.Add(pStProveedor);
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Proveedor(ProviderName);
            ErrorCount = MaxErrors;
            OwnerData = ProviderName;
            return Delta;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Proveedor(ProviderName);
            RecsOut = Count;
            return new object[] { ProviderName, CommandText, Params };
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            Proveedor(ProviderName);
            return new object[] { ProviderName, Data };
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName, OwnerData);
            Proveedor(ProviderName);
            return new object[] { ProviderName, OwnerData };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Proveedor(ProviderName);
            return new object[] { ProviderName, Row, RequestType };
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Proveedor(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Texto(pDataIN) + ")");
            pDataOUT = pDataIN;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Usuario no válido";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = new object[] { pArrPrograma, pStParams, pStTipUsua, pStCodUsua };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
