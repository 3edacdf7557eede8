/*
 * Exposes a COM object that forwards Midas IAppServer calls and a set of application calls to a
 * WCF service channel held in com, turning WCF errors into COMException for the COM caller.
 * Set_Appserver builds the channel from a host and port, and ProgramLogin then logs in; both keep
 * their inputs in fields. When a call fails with a CommunicationException, AS_ApplyUpdates,
 * AS_GetRecords, AS_DataRequest, AS_GetProviderNames, AS_GetParams, AS_RowRequest and EjecutarSQL
 * call InicializaServer and retry once. InicializaServer rebuilds the channel from the stored host
 * and port and replays the stored login. AS_GetRecords also reconnects and retries after a
 * timeout, while the other members report it with a fixed message.
 */
using System;
using System.Runtime.InteropServices;
using KGnApladBD.ServiceReference;

namespace KGnApladBD
{
    /// <summary>
    /// COM interface for the application calls; COM clients reach these members through this GUID,
    /// alongside the Midas members the class also implements.
    /// </summary>
    [ComVisible(true), Guid("7ABD9A00-7FAB-4CC6-A747-2F7BF76F6BDF")]
    public interface IKGnAplad
    {
        void Set_Appserver(String host, String port);
        /// <summary>
        /// The int result is passed through from the service; InicializaServer treats a result of 1
        /// as a failed login and uses p_txtError as the exception text.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
    }
    /// <summary>
    /// AutoDual generates a class interface, so COM clients that create the object through this
    /// ProgId can also call members late-bound.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("1E59629C-50EB-4613-85E9-18825810BCDF"), ProgId("KGnApladBD.KGnAplad")]
    public class KGnAplad : IKGnAplad, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed user-facing text appended to the exception type name for timeouts, and in several
        /// members for communication failures, instead of the exception's own message.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Null until the first Set_Appserver; each Set_Appserver call, including one made during a
        /// reconnect, replaces it with a new channel.
        /// </summary>
        private IKGnApladWCF com;
        /// <summary>
        /// Last input passed to ProgramLogin, replayed by InicializaServer so a rebuilt channel
        /// gets a fresh login with the same data.
        /// </summary>
        Object g_data_in;
        /// <summary>
        /// Out targets for the replayed login; when it returns 1, g_Txterror becomes the
        /// COMException message.
        /// </summary>
        Object g_data_out;
        String g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to rebuild an
        /// equivalent channel.
        /// </summary>
        String g_host;
        String g_port;

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            try
            {
                Object g_Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which reaches a COM caller as a Null
                // variant instead of an empty reference.
                if (g_Result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return g_Result;
                }
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                // Service faults pass only their message through, without the type-name prefix the
                // general handler adds.
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect and retry once. The retry runs inside the catch block, so any
                // exception it throws leaves the method unwrapped by this try.
                InicializaServer();
                Object g_Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (g_Result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return g_Result;
                }
            }
            catch (TimeoutException ex)
            {
                // The server may have applied the delta already: it is not sent again.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex1)
            {
                // The full type name is joined to the message with no separator, for example
                // "System.InvalidOperationException" followed directly by the message text.
                throw new COMException(ex1.GetType().FullName + ex1.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract takes a string and an object[], so the variants a COM caller may send
            // are normalized first. A null CommandText becomes "".
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull is first turned into "" so the wrapping below yields { "" }, not { DBNull }.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            Object[] pParams;
            // A non-array value is wrapped in a one-element array. For example, Params = 5 gives {
            // 5 }, and DBNull gives { "" }.
            if (Params is Object[])
            {
                pParams = (Object[])Params;
            }
            else
            {
                pParams = new Object[1];
                pParams[0] = Params;
            }
            try
            {
                Object g_Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // The caller's ref Params is set to "" after each successful call; any values the
                // service puts back into pParams are not copied to it.
                Params = "";
                return g_Result;
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                Object g_Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return g_Result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object g_Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return g_Result;
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.GetType().FullName + ex1.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] pData;
            // Any value that is not DBNull must already be an object[]. This cast is outside the
            // try, so a wrong type throws InvalidCastException directly, and null passes through
            // as a null array.
            if (!(Data is System.DBNull))
            {
                pData = (Object[])Data;
            }
            else
            {
                pData = new Object[1];
                pData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect and retry once, as in AS_ApplyUpdates.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.GetType().FullName + ex1.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same reconnect-and-retry-once pattern; the call takes no arguments, so the retry
                // repeats it unchanged.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.GetType().FullName + ex1.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect and retry once with the same ProviderName and OwnerData reference.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.GetType().FullName + ex1.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect and retry once with the same row and request type.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.GetType().FullName + ex1.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // This member has no reconnect: a communication failure is reported with its own
                // message and the command is not sent again.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.GetType().FullName + ex1.Message);
            }
        }

        /// <summary>
        /// Needs Set_Appserver and ProgramLogin to have run first, because it replays their stored
        /// arguments. If no login happened, g_data_in is null and the login call receives null.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // ProgramLogin returns 0 when it cannot reach the server, so only a returned 1 throws
            // here; a login that fails to connect still lets the caller's retry run on the new
            // channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Must be called before any other member. The arguments are kept so a reconnect can
        /// rebuild the same channel. Each call releases the previous channel before it replaces com:
        /// it is closed as Dispose does, and aborted if it can no longer be closed.
        /// </summary>
        public void Set_Appserver(String host, String port)
        {
            // Stored before the old channel is released, so the values are kept even if building
            // the new channel throws.
            g_host = host; g_port = port;
            try
            {
                // On the first call com is null and Dispose does nothing. Later calls close or
                // abort the old channel, and a failed Close is handled by the Abort in the catches
                // below.
                Dispose();
            }
            catch (System.ServiceModel.CommunicationException)
            {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            catch (TimeoutException)
            {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            // The wrapper is built from the host and port strings, and its Channel becomes the
            // proxy that every member calls.
            KactusDiscovery.ServiceWrapper<IKGnApladWCF> wrapper = new KactusDiscovery.ServiceWrapper<IKGnApladWCF>(host, port);
            com = wrapper.Channel;
        }

        public int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {
            try
            {
                // Stored before the call, so even input from a login that fails or throws is what
                // InicializaServer later replays.
                g_data_in = p_data_in;
                Object[] pDataOUT;
                // The cast is inside the try, so input that is not an object[] ends in the general
                // handler as a COMException.
                int g_Result = com.ProgramLogin((Object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return g_Result;
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication errors and timeouts are not thrown: the caller gets 0, an out
                // value of 0 and the error text, and InicializaServer does not treat this as a
                // failure.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.Message);
            }
        }

        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] pData;

            // DBNull becomes { "" }; any other value must be an object[]. The cast is outside the
            // try, so a wrong type throws InvalidCastException unwrapped.
            if (pDataIN is DBNull)
            {
                pData = new Object[1];
                pData[0] = "";
            }
            else
            {
                pData = (Object[])pDataIN;
            }
            try
            {
                Object[] pDataOutTemp;
                int g_Result = com.Generic(pData, out pDataOutTemp);
                pDataOUT = pDataOutTemp;
                return g_Result;
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect here: a communication failure reports the type name plus the fixed
                // message, the same as a timeout.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.GetType().FullName + ex1.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // From here on, the messages put two spaces between the type name and the text.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.GetType().FullName + "  " + ex1.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Errors are only translated; this member has no reconnect or retry.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.GetType().FullName + "  " + ex1.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] pDataOUT1;
                // The array cast is inside the try, so a wrong input type comes back as a
                // COMException prefixed with InvalidCastException.
                com.BuscarPathProgramaArreglo((Object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT1);
                pDataOUT = pDataOUT1;
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.GetType().FullName + "  " + ex1.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's int unchanged; the cast failure path is the same as in
                // BuscarPathProgramaArreglo.
                return com.GenerarRMT((Object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.GetType().FullName + "  " + ex1.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // No result is returned; errors are translated the same way as in the members
                // above.
                com.AsignaEmpresa((Object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.GetType().FullName + "  " + ex1.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] pDataOUT1;
                // The input cast is inside the try; an InvalidCastException is wrapped with its
                // type name.
                int g_Result = com.EjecutarSQL((Object[])pDataIN, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return g_Result;
            }
            catch (System.ServiceModel.FaultException ex1)
            {
                throw new COMException(ex1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect and retry once with the same input array.
                InicializaServer();
                Object[] pDataOUT1;
                int g_Result = com.EjecutarSQL((Object[])pDataIN, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return g_Result;
            }
            catch (TimeoutException ex)
            {
                // The server may have run the statement already: it is not run again.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex1)
            {
                throw new COMException(ex1.GetType().FullName + "  " + ex1.Message);
            }
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        public void Dispose()
        {
            // Does nothing when no channel exists yet, so it is harmless before Set_Appserver. It
            // does not clear com afterwards.
            if (com != null)
            {
                // A faulted channel cannot be closed gracefully, so it is aborted. Otherwise it is
                // closed, and Close may throw CommunicationException or TimeoutException, which
                // Set_Appserver catches.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }
    }
}
