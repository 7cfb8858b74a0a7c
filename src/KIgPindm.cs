using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KIgPindmBD
{
    /// <summary>
    /// COM-visible bridge that forwards each call to the WCF channel in com. Set_Appserver must run
    /// before any other member, because com stays null until then. Faults come back as
    /// COMException. Some methods handle a communication or timeout failure by rebuilding the
    /// channel, logging in again and retrying once.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("44CADBAD-A712-40B0-A838-7ACDE9BA6D64")]
    [ProgId("KIgPindmBD.KIgPindm")]
    public class KIgPindm : IKIgPindm, Midas.IAppServer, IDisposable
    {


        /// <summary>
        /// Replaced on every Set_Appserver call, including the one made inside InicializaServer.
        /// The contract needs a session, so each new channel opens a fresh server session that must
        /// log in again.
        /// </summary>
        KIgPindmBD.ServiceReference.IAppServerWcfContract com;
        /// <summary>
        /// The last login payload, kept so InicializaServer can replay ProgramLogin after the
        /// channel is rebuilt.
        /// </summary>
        object g_data_in;
        object g_data_out;

        /// <summary>
        /// Filled by the replayed login inside InicializaServer and used as the COMException text
        /// when that login returns 1.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// Kept with g_Usuario so InicializaServer can rebuild the channel with the same arguments.
        /// </summary>
        string g_Empresa;
        string g_Usuario;

        /// <summary>
        /// Aplica Cambios
        /// </summary>
        /// <returns>Aplica Cambios</returns>

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object returnValue = null;
            try
            {

                // ErrorCount and OwnerData come straight from this call. A retry in a catch block
                // overwrites them with the second call's results.
                returnValue = (com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData));
                // A null result is turned into DBNull.Value, so the COM client gets a database
                // null instead of an empty reference.
                return (returnValue == null) ? DBNull.Value : returnValue;

            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                // Rebuild the channel and log in again, then retry once. An exception from the
                // retry or from InicializaServer escapes this catch, so it reaches COM as whatever
                // exception it is.
                InicializaServer();
                returnValue = (com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData));
                return (returnValue == null) ? DBNull.Value : returnValue; ;
            }
            catch (TimeoutException Ex_Time)
            {//Excedió el tiempo de espera
                // Not retried: the server may already have applied the delta before the reply
                // timed out.
                throw new COMException(Ex_Time.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                // The type name is joined to the message with no separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }


        }


        /// <summary>
        /// Recupera Registros SELECT
        /// </summary>
        /// <returns>Registros</returns>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText,
                                    ref object Params, ref object OwnerData)
        {
            // A null command is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A DBNull parameter becomes "" and is then wrapped in a one-element array below.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] arrParams;
            // The DBNull test can never fail here, because DBNull was already replaced above.
            // Anything that is not an object[] gets wrapped, so the contract always receives an
            // array.
            if ((Params is object[]) && (!(Params is DBNull)))
            {
                arrParams = (object[])Params; //array de parámetros   
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;  //array de parámetros
            }
            
            object returnValue = null;
            try
            {
                returnValue = (com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData));
                // Params is reset to "" after a successful call, so the caller never gets back the
                // array that the service may have changed.
                Params = "";
                return returnValue;
            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                // Rebuilds and retries once with the same arrParams. The first call may already
                // have changed that array through ref.
                InicializaServer();
                returnValue = (com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData));
                Params = "";
                return returnValue;
            }
            catch (TimeoutException Ex_Time)
            {//Excedió el tiempo de espera
                InicializaServer();
                returnValue = (com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData));
                Params = "";
                return returnValue;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }


        }

        /// <summary>
        /// Recupera Registros SELECT
        /// </summary>
        /// <returns>Registro de datos</returns>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrParams;
            
            // Anything other than DBNull is cast to object[]. Any other type throws
            // InvalidCastException outside the try, so it reaches COM as that exception, not as a
            // COMException.
            if (!(Data is DBNull))
            {
                arrParams = (object[])Data; //array de parámetros
            }
            else
            {
                // DBNull is sent as a one-element array holding "".
                arrParams = new object[1];
                arrParams[0] = "";  //array de parámetros
            }
            
            try
            {
                return (com.AS_DataRequest(ProviderName, arrParams));
            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                // Retried once after reconnecting. A timeout here is not retried and instead
                // reports the inactivity message in MensajeInactividad.
                InicializaServer();
                return (com.AS_DataRequest(ProviderName, arrParams));

            }
            catch (TimeoutException e)
            {
                // Uses the class's fixed inactivity text, not the exception's own message.
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Obtiene los proveedores
        /// </summary>
        /// <returns>Obtiene los proveedores</returns>
        public object AS_GetProviderNames()
        {
            try
            {
                return (com.AS_GetProviderNames());
            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                InicializaServer();
                return (com.AS_GetProviderNames());
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Obtiene Parámetros
        /// </summary>
        /// <returns>Obtiene parámetros</returns>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return (com.AS_GetParams(ProviderName, ref OwnerData));
            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                InicializaServer();
                return (com.AS_GetParams(ProviderName, ref OwnerData));
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Manejo de RowRequest .Net
        /// </summary>
        /// <returns>Row Request</returns>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return (com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData));
            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                InicializaServer();
                return (com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData));
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Ejecución AS_Execute.
        /// </summary>
        /// <param name="Params">Parámetros</param>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // No retry here: every failure is rethrown. Params and OwnerData keep whatever the
                // service set only if the call succeeds.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                throw new COMException(Ex_Com.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Coloca las propiedades de conexión
        /// </summary>
        /// <param name="pStEmpresa">Empresa</param>
        /// <param name="pStUsuario">Usuario</param>
        public void Set_Appserver(string pStEmpresa, string pStUsuario)
        {
            g_Empresa = pStEmpresa;
            g_Usuario = pStUsuario;

            // Each call creates a new channel. The old one is aborted, since after a failure it
            // cannot be closed cleanly, and that ends its server session.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<KIgPindmBD.ServiceReference.IAppServerWcfContract>(pStEmpresa, pStUsuario).Channel;

        }



        /// <summary>
        /// Fixed text for timeouts and some communication errors. The type name is added in front
        /// of it, with no separator in some methods.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Comunicación por WCF
        /// </summary>
        /// <param name="p_data_in">Contiene los datos de conexión</param>
        /// <param name="p_txtError">Mensaje</param>
        /// <returns>Verificar comunicación servidor</returns>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            // InicializaServer calls this method too, so the handling below also shapes how
            // reconnection behaves.
            try
            {
                // Stored before the cast, so even a payload that fails the cast becomes the one
                // replayed on reconnect.
                g_data_in = p_data_in;

                object[] pData = (object[])p_data_in;
                object[] pDataOut;

                int returnValue = com.ProgramLogin(pData, out pDataOut, out p_txtError);

                p_data_out = pDataOut;

                return returnValue;
            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                // Communication errors and timeouts do not throw. They return 1, a failed login,
                // with the message in p_txtError and the integer 0 boxed in p_data_out. During
                // InicializaServer that 1 becomes a COMException, so no retry goes ahead.
                p_data_out = 0;
                p_txtError = Ex_Com.Message;

                return 1;
            }
            catch (TimeoutException e)
            {//Excedió el tiempo de espera
                p_data_out = 0;
                p_txtError = e.Message;

                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }

        }


        /// <summary>
        /// Llamando a una Generica
        /// </summary>
        /// <param name="pDataIN">Parámetros de entrada</param>
        /// <param name="pDataOUT">Datos de salida</param>
        /// <returns>Generica </returns>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;

            // DBNull becomes a one-element array holding "". Any other non-array value fails the
            // cast outside the try.
            if ((pDataIN is DBNull))
            {
                pData = new object[1];
                pData[0] = "";
            }
            else
            {
                pData = (object[])pDataIN;
            }

            try
            {
                object[] pDataOut;

                int returnValue = com.Generic(pData, out pDataOut);

                pDataOUT = pDataOut;

                return returnValue;
            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                // No retry on communication failure, unlike the AS_ methods.
                throw new COMException(Ex_Com.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException e)
            {//Excedió el tiempo de espera
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Obtiene la fecha y hora del servidor
        /// </summary>
        /// <returns>Fecha y hora del servidor</returns>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                // These methods join the type name and the message with two spaces.
                throw new COMException(Ex_Com.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {//Excedió el tiempo de espera
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);


            }

        }

        /// <summary>
        /// Graba la salida del sistemas asociada a un programa
        /// </summary>
        /// <param name="pStCodProg">Código del programa</param>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                throw new COMException(Ex_Com.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {//Excedió el tiempo de espera
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Busca el path de un proceso asociado a un parámetro
        /// </summary>
        /// <param name="pArrPrograma">Arreglo de programa</param>
        /// <param name="pStParams">Parámetros</param>       
        /// <param name="pStTipUsua">Tipo de usuario</param>
        /// <param name="pStCodUsua">Código de usuario</param>
        /// <param name="pDataOUT">Datos de salida</param>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a non-array argument arrives as a COMException
                // holding the InvalidCastException type name.
                object[] pData = (object[])pArrPrograma;

                object[] pDataOut;

                com.BuscarPathProgramaArreglo(pData, pStParams, pStTipUsua, pStCodUsua, out pDataOut);

                pDataOUT = pDataOut;
            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                throw new COMException(Ex_Com.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {//Excedió el tiempo de espera
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }


        /// <summary>
        /// Generador de Pindm Temporal
        /// </summary>
        /// <param name="pDataIN">Parámetros de entrada.</param>
        /// <returns>Generador de Pindm Temporal</returns>

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;

                return com.GenerarRMT(pData);



            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                throw new COMException(Ex_Com.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {//Excedió el tiempo de espera
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        /// <summary>
        /// Asigna la Empresa
        /// </summary>
        /// <param name="pDataIN">Parámetros de entrada</param>
        public void AsignaEmpresa(object pDataIN)
        {

            try
            {
                object[] pData = (object[])pDataIN;

                com.AsignaEmpresa(pData);

                return;



            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                throw new COMException(Ex_Com.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {//Excedió el tiempo de espera
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Ejecución EjecutarSQL.
        /// </summary>
        /// <param name="pDataIN">Parámetros de entrada</param>
        /// <param name="pDataOUT">Parámetros de salida</param>
        /// <param name="pStError">Errores.</param>

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // Cast inside the try, so a bad input type is reported through the general
                // Exception handler.
                object[] pData = (object[])pDataIN;

                object[] pDataOut;


                int returnValue = com.EjecutarSQL(pData, out pDataOut, out pStError);

                pDataOUT = pDataOut;

                return returnValue;

            }
            catch (FaultException fault_Ex)
            {
                throw new COMException(fault_Ex.Message);
            }
            catch (CommunicationException Ex_Com)
            {//Cualquier error asociado con la comunicación
                // Reconnect and repeat the whole call once. The code inside this catch is not
                // protected, so a second failure escapes unwrapped.
                InicializaServer();
                object[] pData = (object[])pDataIN;

                object[] pDataOut;


                int returnValue = com.EjecutarSQL(pData, out pDataOut, out pStError);

                pDataOUT = pDataOut;

                return returnValue;
            }
            catch (TimeoutException Ex_Time)
            {//Excedió el tiempo de espera
                // Not retried: the server may already have run the statement before the reply
                // timed out.
                throw new COMException(Ex_Time.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
                
            }
        }


        /// <summary>
        /// Rebuilds the channel with the stored arguments, then replays the stored login. Login
        /// data only exists after ProgramLogin has run at least once. A result of 1, also given for a
        /// communication error or timeout, is treated as a failed login and its error text is
        /// thrown. Any other result lets the caller retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Empresa, g_Usuario);

            // g_data_out and g_Txterror are overwritten by this replay. The original p_data_out
            // returned to the client is left unchanged.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
                
            }
            

        }


        /// <summary>
        /// A faulted channel cannot be closed cleanly, so it is aborted instead. Only the current
        /// channel is released here; Set_Appserver already aborted the ones it replaced.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // The generated channel proxy also implements IClientChannel, which is what this
                // cast depends on.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();

                }

            }
        }


    }
}
