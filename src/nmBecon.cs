/*
 * Exposes a WCF service to COM clients through a COM-visible class that forwards each call over a
 * single client channel held in a field. Set_Appserver builds that channel from a host and port,
 * so it has to run before anything else; until then the channel field is null. ProgramLogin keeps
 * its input so that InicializaServer can rebuild the channel and log in again with the same data.
 * Each method converts COM variants into the object arrays the contract expects, calls the channel
 * and turns WCF exceptions into COMException. Some methods reconnect and retry once after a
 * communication or timeout failure, while others only report the failure.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmBeconBD
{
    /// <summary>
    /// COM contract for the non-provider operations; MarshalAs Struct makes a parameter a VARIANT
    /// and BStr a BSTR, and the fixed Guid keeps the interface identity stable for registered
    /// clients.
    /// </summary>
    [Guid("F849C0A4-A1F4-448D-ADF4-5DCD63D3B9A6")]
    [ComVisible(true)]
    public interface IKNmBecon
    {
        /// <summary>
        /// Has to be called before any other member, because it creates the channel that they all
        /// use.
        /// </summary>
        void Set_Appserver(string host, string port);

        //-- Metodos Publicos
        int ProgramLogin(
            [MarshalAs(UnmanagedType.Struct)] Object p_data_in,
            [MarshalAs(UnmanagedType.Struct)] out object p_data_out,
            [MarshalAs(UnmanagedType.BStr)] out string p_txtError);

        /// <summary>
        /// pDataIN is expected to hold a VARIANT array, which arrives as object[], or a null
        /// VARIANT, which arrives as DBNull.
        /// </summary>
        int Generic(
            [MarshalAs(UnmanagedType.Struct)] object pDataIN,
            [MarshalAs(UnmanagedType.Struct)] out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(
            [MarshalAs(UnmanagedType.BStr)]
            string pStCodProg);


        void BuscarPathProgramaArreglo(
            [MarshalAs(UnmanagedType.Struct)] object pArrPrograma,
            [MarshalAs(UnmanagedType.BStr)] string pStParams,
            [MarshalAs(UnmanagedType.BStr)] string pStTipUsua,
            [MarshalAs(UnmanagedType.BStr)] string pStCodUsua,
            [MarshalAs(UnmanagedType.Struct)]
            out object pDataOUT);


        int GenerarRMT(
            [MarshalAs(UnmanagedType.Struct)] object pDataIN);

        void AsignaEmpresa(
            [MarshalAs(UnmanagedType.Struct)]
            object pDataIN);

        int EjecutarSQL(
            [MarshalAs(UnmanagedType.Struct)]
            object pDataIN,
            [MarshalAs(UnmanagedType.Struct)]
            out object pDataOUT,
            [MarshalAs(UnmanagedType.BStr)]
            out string pStError);

    }

    /// <summary>
    /// AutoDual exposes every public member, including the AS_ provider methods, on a dual class
    /// interface that late-bound clients can reach through the ProgId.
    /// </summary>
    [ProgId("KNmBeconBD.KNmBecon")]
    [Guid("7204D272-B19A-4860-A81C-2F66ADE35802")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KNmBecon : IKNmBecon, Midas.IAppServer, IDisposable
    {
        //--
        private ServiceReference.IKNmBeconWCF com;
        /// <summary>
        /// Appended to an exception's type name when a method reports a lost or timed-out
        /// connection instead of retrying it.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        //
        object g_data_in;
        /// <summary>
        /// Set by the ProgramLogin calls that InicializaServer makes, and not read anywhere else.
        /// </summary>
        object g_data_out;
        /// <summary>
        /// Receives the error text from the replayed login, and becomes the COMException message
        /// when that login returns 1.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// Kept by Set_Appserver so that InicializaServer can rebuild the channel to the same
        /// server.
        /// </summary>
        string g_host;
        string g_port;
        
        
        public KNmBecon()
        {
        }

        #region| Methods Private |

        /// <summary>
        /// Rebuilds the channel and replays the last login; it assumes Set_Appserver and
        /// ProgramLogin have already run. Because ProgramLogin turns transport failures into a
        /// return of 0, only a server result of 1 makes this throw, so a reconnect that fails shows
        /// up later when the retried call fails.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            int res = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (res == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Each call replaces the channel that every later call uses, and aborts the old one so
            // that it and its server session end.
            var replaced = com as IClientChannel;
            com = new ServiceWrapper<ServiceReference.IKNmBeconWCF>(host, port).Channel;
            if (replaced != null) replaced.Abort();
        }


        #endregion

        #region| Methods Services |

        /// <summary>
        /// The FaultException catch has to come before the CommunicationException catch, because
        /// FaultException derives from it. In the other order, server-side errors would trigger a
        /// reconnect and a second attempt.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, [MarshalAs(UnmanagedType.Struct)] ref object OwnerData)
        {
            try
            {
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller gets a null VARIANT rather
                // than an empty one.
                return result == null ? DBNull.Value : result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The retry runs inside the catch block, so an exception from InicializaServer or
                // from the second call escapes unwrapped; the sibling catches below do not handle
                // it.
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? DBNull.Value : result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? DBNull.Value : result;
            }
            catch (Exception ex)
            {
                // The type name and the message are joined with no separator, for example
                // "System.InvalidCastException" followed directly by the text.
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, [MarshalAs(UnmanagedType.Struct)] ref object Params, [MarshalAs(UnmanagedType.Struct)] ref object OwnerData)
        {
            // The inputs are normalized for the contract: null text becomes "" and a non-array
            // Params is wrapped. For example, Params = 5 becomes {5} and DBNull becomes {""}.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            object[] arrParams = Params as object[] ?? new object[] { Params };

            try
            {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // The caller's Params is reset to "", so whatever the service wrote back into
                // arrParams through ref is not passed on.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, [MarshalAs(UnmanagedType.Struct)] object Data)
        {
            // Anything other than DBNull has to be an object[]; otherwise the cast throws
            // InvalidCastException here, outside the try, and it reaches the COM caller
            // unconverted.
            var parameters = Data is DBNull ? new object[] { "" } : (object[])Data;
            try
            {
                return com.AS_DataRequest(ProviderName, parameters);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Only a communication failure is retried here; a timeout is reported with Message
                // and not retried.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parameters);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        /// <summary>
        /// Has the same error handling as AS_DataRequest: a reconnect and one retry on a
        /// communication failure, and a COMException on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
          
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        /// <summary>
        /// OwnerData goes to the service by ref, so the caller sees whatever value the service
        /// returns in it, on the first attempt or on the retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, [MarshalAs(UnmanagedType.Struct)] ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        /// <summary>
        /// Row is passed through as it is, with no DBNull normalization, unlike Data in
        /// AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, [MarshalAs(UnmanagedType.Struct)] object Row, int RequestType, [MarshalAs(UnmanagedType.Struct)] ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        /// <summary>
        /// No retry path here: a communication failure becomes a COMException that carries only the
        /// original message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, [MarshalAs(UnmanagedType.Struct)] ref object Params, [MarshalAs(UnmanagedType.Struct)] ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region| KNmBecon Methods |

        /// <summary>
        /// Because the input is stored before the cast and the call, a later reconnect replays it
        /// even if this attempt fails. Transport failures do not throw; they return 0 with
        /// p_data_out set to 0 and the message in p_txtError, so callers have to check the error
        /// text as well as the result.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the final catch turns into
                // a COMException that carries only the message.
                var dataIn = (object[])p_data_in;
                object[] pDataOut;
                var result = com.ProgramLogin(dataIn, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull becomes {""} before the try, so a bad input type escapes as a raw
            // InvalidCastException; transport errors are reported without a reconnect.
            var dataIn = pDataIN is DBNull ? new object[] { "" } : (object[])pDataIN;
            try
            {
                object[] pDataOut;
                var result = com.Generic(dataIn, out pDataOut);
                pDataOUT = pDataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Has no reconnect. Each wrapped message separates the type name from the text with two
        /// spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Has the same error handling as BuscarFechaServidor: the call is made once and every
        /// failure becomes a COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so a non-array pArrPrograma is reported as a COMException
        /// whose message starts with System.InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                var arrPrograma = (object[])pArrPrograma;
                object[] pDataOut;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOut);
                pDataOUT = pDataOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the array straight through and returns the service's integer result; it has no
        /// retry path.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                var arrOrdenes = (object[])pDataIN;
                return com.GenerarRMT(arrOrdenes);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// A null VARIANT arrives as DBNull, which fails this cast and is reported through the
        /// general catch.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a communication failure or a timeout. The input is cast again in each
        /// catch because the first try's locals are out of scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                var dataIn = (object[])pDataIN;
                object[] pDataOut;
                int result = com.EjecutarSQL(dataIn, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // If the retried call fails, its exception leaves the method unwrapped, as it does
                // in AS_ApplyUpdates.
                InicializaServer();
                var dataIn = (object[])pDataIN;
                object[] pDataOut;
                int result = com.EjecutarSQL(dataIn, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return result;
            }
            catch (TimeoutException te)
            {
                InicializaServer();
                var dataIn = (object[])pDataIN;
                object[] pDataOut;
                int result = com.EjecutarSQL(dataIn, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Close on a faulted channel would throw, so a faulted channel is aborted instead. Other
        /// states get Close, which ends the session cleanly. Unlike Set_Appserver, this uses a
        /// direct cast to IClientChannel.
        /// </summary>
        public  void Dispose()
        {
            if (com != null)
            {
                var channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
    }
}
