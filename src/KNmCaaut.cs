/*
 * Lets COM clients use a session-based WCF service: each public method forwards its call to the
 * IKNmCaautWCF channel held in com and turns failures into COMException. Set_Appserver must run
 * first because it builds that channel; ProgramLogin then logs in and keeps its input for replay.
 * When the connection drops, several methods call InicializaServer, which rebuilds the channel
 * from the saved Set_Appserver arguments and repeats the login before retrying the call once,
 * while the other methods only report the error. COM-side DBNull and single values are reshaped
 * into object arrays before they reach the contract, which takes object[] parameters.
 */
using System;

using Midas;   // para la interface IAppServer
using System.Runtime.InteropServices;


// -----PARA EL WCF ----
using System.ServiceModel;
using System.ServiceModel.Channels;
using KactusDiscovery;
using KNmCaautBD.ServiceReference;

namespace KNmCaautBD
{
    /// <summary>
    /// Registered for COM with a fixed class GUID and ProgId, and AutoDual exposes the public
    /// methods through a dual class interface, so COM clients can create the class by ProgId and
    /// call it directly.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("A8A5E369-9D22-49B4-88A2-715C30BF7894")]
    [ProgId("KNmCaautBD.KNmCaaut")]
    public class KNmCaaut : IComAppServer, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy for the service, null until Set_Appserver runs, so a forwarding call made
        /// before it fails with a NullReferenceException that the general catch clauses report as a
        /// COMException.
        /// </summary>
        private IKNmCaautWCF com;
        /// <summary>
        /// Login input saved by ProgramLogin so that InicializaServer can send the same login again
        /// after rebuilding the channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of that repeated login; only the error text is used,
        /// as the message of the COMException thrown when the repeated login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Set_Appserver arguments, kept so that InicializaServer can build a new channel to the
        /// same service.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Appended to the exception type name in timeout and lost-connection messages; it tells
        /// the user the inactivity time was exceeded and to log in again.
        /// </summary>
        string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

         /// <summary>
         /// Creates no channel; Set_Appserver must be called before any forwarding method.
         /// </summary>
         public KNmCaaut()
        {
            
        }



     /// <summary>
     /// Sends a delta to the service. After a CommunicationException the session is rebuilt and the
     /// delta is sent once more; an exception from that second call leaves the method unwrapped,
     /// because an exception thrown inside a catch clause is not handled by the sibling clauses.
     /// </summary>
     public   object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result is turned into DBNull so the COM caller gets a database null
                // rather than an empty variant; the retry branch must keep the same mapping.
                object l_result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (l_result == null)
                    return System.DBNull.Value;
                else
                    return l_result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // before the next one, or service faults would trigger a reconnect and a second
                // send.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object l_result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (l_result == null)
                    return System.DBNull.Value;
                else
                    return l_result;
            }
            catch (System.TimeoutException toex)
            {
                // The delta may have been applied on the server, so it is not sent again: the
                // session is set up again for the next call and the caller gets the timeout.
                InicializaServer();
                // No separator is added, so the message reads "System.TimeoutException" followed
                // directly by the inactivity text.
                throw new COMException(toex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                // Any other error, including a NullReferenceException when no channel exists yet,
                // is reported as the exception type's full name followed by its message, with no
                // separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }



       /// <summary>
       /// Normalizes the COM arguments before the call: a null CommandText becomes an empty string,
       /// and Params always becomes an object array. An object[] of two values is sent as is, the
       /// value 5 becomes { 5 }, and DBNull becomes { "" }.
       /// </summary>
       public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText,ref object Params,ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            object l_result;
            //controla que no genere error cuando es nulles
            if (Params is System.DBNull)
                Params = "";

            //controla si se incluye el parámetro params
            object[] l_params_array;
            // esta tiene que ir asi por BIND_PARAMS  de Framework
            if (Params is object[] && !(Params is System.DBNull))
                l_params_array = (object[])Params;
            else
            {
                // Any single non-array value, including the empty string substituted for DBNull,
                // is wrapped in a one-element array because the contract takes Params as object[]
                // by reference.
                l_params_array = new object[1];
                l_params_array[0] = Params;
            }

            try
            {
                l_result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_params_array, ref OwnerData);
                // Whatever the service writes back into the parameter array is discarded; the
                // caller only gets the returned records, RecsOut and OwnerData.
                Params = "";     // no debe retornar datos
                return l_result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The retry reuses the same l_params_array, and RecsOut and OwnerData are assigned
                // by this second call.
                l_result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_params_array, ref OwnerData);
                Params = "";     // no debe retornar datos
                return l_result;
            }
            catch (System.TimeoutException)
            {
                // Here a timeout is also retried on a rebuilt session, unlike in the other AS_
                // methods.
                InicializaServer();
                l_result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_params_array, ref OwnerData);
                Params = "";     // no debe retornar datos
                return l_result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

       /// <summary>
       /// Data that is not DBNull is cast to object[] before the try block, so a non-array value
       /// raises an InvalidCastException that reaches the COM caller without being turned into a
       /// COMException; DBNull is sent as { "" }.
       /// </summary>
       public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] l_params_array;
            // esta tiene que ir asi por BIND_PARAMS  de Framework
            if (!(Data is System.DBNull))
                l_params_array = (object[])Data;
            else
            {
                l_params_array = new object[1];
                l_params_array[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, l_params_array);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // para restablecer la conexion en caso de error
                InicializaServer();
                // The retry runs on the rebuilt channel; if InicializaServer cannot log in again,
                // its COMException ends the method before this line.
                return com.AS_DataRequest(ProviderName, l_params_array);

            }
            catch (System.TimeoutException toex)
            {
                // A timeout is not retried here, unlike AS_GetRecords; the caller gets the
                // inactivity message instead.
                throw new COMException(toex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

       /// <summary>
       /// Takes no input, so after a communication error the same call is sent once more on the
       /// rebuilt session; a timeout is reported and not retried.
       /// </summary>
       public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // para restablecer la conexion en caso de error
                InicializaServer();
                return com.AS_GetProviderNames();

            }
            catch (System.TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

       /// <summary>
       /// Uses the same handling as AS_GetProviderNames: a fault gives its message, a lost
       /// connection gets one retry on a rebuilt session with OwnerData passed by reference again,
       /// and a timeout gives the inactivity message.
       /// </summary>
       public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // para restablecer la conexion en caso de error
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (System.TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

       /// <summary>
       /// Same handling as AS_GetParams; Row and RequestType are passed through unchanged on both
       /// attempts.
       /// </summary>
       public object AS_RowRequest(string ProviderName, object Row, int RequestType,ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                 InicializaServer();
                 return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (System.TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

       /// <summary>
       /// Unlike the other AS_ methods, a communication error is not retried here: only its message
       /// is passed on, with no type name, and the channel is not rebuilt, so the next call still
       /// uses the same channel.
       /// </summary>
       public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.Message);
            }
            catch (System.TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Rebuilds the session in a fixed order: first a new channel from the saved Set_Appserver
        /// arguments, then the saved login sent over that channel. ProgramLogin reports connection
        /// failures as return value 1, so if the server is still unreachable this throws a
        /// COMException with that error text and the caller's retry never runs. It depends on
        /// Set_Appserver and ProgramLogin having been called before.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

                // se debe conectar con las mismas variables  de Program login
                if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                    throw new COMException(g_Txterror);

        }

// metodo para initializar con los parámtros del x++ porque la urloriginal puede estar energizada por objetos Named
        public void Set_Appserver(string valueA, string valueB) 
        {

            // Saved before the channel is built, so that InicializaServer can repeat this call
            // with the same arguments.
            g_valueA = valueA;
            g_valueB = valueB;
            
            // Each call replaces the channel; the previous one is aborted, as it may be faulted.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The channel comes from KactusDiscovery.ServiceWrapper built with the two values;
            // elsewhere it is cast to IClientChannel to abort it, close it or read its state.
            com = new KactusDiscovery.ServiceWrapper<IKNmCaautWCF>(valueA, valueB).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws; a channel in
        /// any other state is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
           {
               if (((IClientChannel)com).State == CommunicationState.Faulted)
                   ((IClientChannel)com).Abort();
               else
                   ((IClientChannel)com).Close();
          }
           
        }

        // -----------------------------------------------------------------------------
        // ---------------------------  Implementación IComAppServer   -----------------
        // -----------------------------------------------------------------------------
         public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
         {
            try
            {
                // Saved before the cast and the call, so that InicializaServer replays exactly
                // this input even when this login fails.
                g_data_in = p_data_in;

                // The input must be an object array; any other value raises an
                // InvalidCastException, which is reported as a COMException carrying only its
                // message.
                object[] l_data_in = (object[])p_data_in;
                object[] l_data_out;

                int l_int = com.ProgramLogin(l_data_in, out l_data_out, out p_txtError);
                p_data_out = l_data_out;
                 return l_int;
            }
            catch (System.ServiceModel.FaultException ex)
            {
               throw new COMException(ex.Message);

            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                // llegó aquí por que no disponía el servidor
                p_data_out = 0;
                // Communication errors and timeouts are not thrown: the method returns 1 with
                // output 0 and the exception message, and 1 is the failure value that
                // InicializaServer checks for.
                p_txtError = cex.Message;
                return 1;
            }
            catch (System.TimeoutException toex)
            {
                p_data_out = 0;
                p_txtError = toex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
         }

         public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] l_in;

            // DBNull input is sent as { "" }. Any other value is cast to object[] outside the try
            // block, so a non-array value raises an InvalidCastException that is not turned into a
            // COMException.
            if (pDataIN is System.DBNull)
            {
                l_in = new object[1];
                l_in[0] = "";
            }
            else
                l_in = (object[])pDataIN;
             

          
            // A lost connection is not retried here; like a timeout, it is reported as the type
            // name followed directly by the inactivity message.
            try
            {
                object[] l_data_out;
                int l_int =  com.Generic(l_in, out l_data_out);
                pDataOUT = l_data_out;
                 
                return l_int;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
                

            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                // es decir perdi la conexion  "pdeE comunicarme el servidor"
                throw new COMException(cex.GetType().FullName + InactivityMessage);

            }
            catch (System.TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

         /// <summary>
         /// Returns the DateTime the service sends back. From here on, messages put two spaces
         /// between the exception type name and the text, for example "System.TimeoutException"
         /// plus two spaces plus the inactivity message. Of the methods below, only EjecutarSQL
         /// reconnects.
         /// </summary>
         public DateTime BuscarFechaServidor()
         {
             try
             {
                 return com.BuscarFechaServidor();
             }
             catch (System.ServiceModel.FaultException ex)
             {
                 throw new COMException(ex.Message);
             }
             catch (System.ServiceModel.CommunicationException cex)
             {
                 // es decir perdi la conexion  "pdeE comunicarme el servidor"
                 throw new COMException(cex.GetType().FullName + "  " + InactivityMessage);
             }
             catch (System.TimeoutException toex)
             {
                 throw new COMException(toex.GetType().FullName + "  " + InactivityMessage);
             }
             catch (Exception ex)
             {
                 throw new COMException(ex.GetType().FullName + "  " + ex.Message);
             }     
         }

         /// <summary>
         /// Sends the program code and expects no result; a lost connection or a timeout is
         /// reported to the caller, not retried.
         /// </summary>
         public void ActualizarSalidas(string pStCodProg)
         {
             try
             {
                 com.ActualizarSalidas(pStCodProg);
             }
             catch (System.ServiceModel.FaultException ex)
             {
                 throw new COMException(ex.Message);
             }
             catch (System.ServiceModel.CommunicationException cex)
             {
                 // es decir perdi la conexion  "pdeE comunicarme el servidor"
                 throw new COMException(cex.GetType().FullName + "  " + InactivityMessage);

             }
             catch (System.TimeoutException toex)
             {
                 throw new COMException(toex.GetType().FullName + "  " + InactivityMessage);
             }
             catch (Exception ex)
             {
                 throw new COMException(ex.GetType().FullName + "  " + ex.Message);
             }
         }

         /// <summary>
         /// The program array is cast inside the try block, so a non-array argument is reported as
         /// a COMException naming InvalidCastException. The three strings pass through unchanged,
         /// and the reply array is returned through pDataOUT.
         /// </summary>
         public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
         {
            try
            {
                object[] l_arrPrograma = (object[])pArrPrograma;
                object[] l_pDataOUT;
                 com.BuscarPathProgramaArreglo(l_arrPrograma, pStParams, pStTipUsua, pStCodUsua, out l_pDataOUT);
                pDataOUT = l_pDataOUT;
                
                 
             }
             catch (System.ServiceModel.FaultException ex)
             {
                 throw new COMException(ex.Message);
             }
             catch (System.ServiceModel.CommunicationException cex)
             {
                 // es decir perdi la conexion  "pdeE comunicarme el servidor"
                 throw new COMException(cex.GetType().FullName + "  " + InactivityMessage);
             }
             catch (System.TimeoutException toex)
             {
                 throw new COMException(toex.GetType().FullName + "  " + InactivityMessage);
             }
             catch (Exception ex)
             {
                 throw new COMException(ex.GetType().FullName + "  " + ex.Message);
             }

         }

         /// <summary>
         /// Returns the service's integer result unchanged, with the same cast and error handling
         /// as BuscarPathProgramaArreglo.
         /// </summary>
         public int GenerarRMT(object pDataIN)
         {
             try
             {
                 object[] l_dataIN = (object[])pDataIN;
                 return com.GenerarRMT(l_dataIN);
             }
             catch (System.ServiceModel.FaultException ex)
             {
                 throw new COMException(ex.Message);
             }
             catch (System.ServiceModel.CommunicationException cex)
             {
                 throw new COMException(cex.GetType().FullName + "  " + InactivityMessage);

             }
             catch (System.TimeoutException toex)
             {
                 throw new COMException(toex.GetType().FullName + "  " + InactivityMessage);
             }
             catch (Exception ex)
             {
                 throw new COMException(ex.GetType().FullName + "  " + ex.Message);
             }
         }

      

        //--
         public void AsignaEmpresa(object pDataIN)
         {
             // Sends the input array and returns nothing; errors are wrapped the same way as in
             // GenerarRMT.
             try
             {
                 object[] l_dataIN = (object[])pDataIN;
                 com.AsignaEmpresa(l_dataIN);
                 
             }
             catch (System.ServiceModel.FaultException ex)
             {
                 throw new COMException(ex.Message);
             }
             catch (System.ServiceModel.CommunicationException cex)
             {
                 throw new COMException(cex.GetType().FullName + "  " + InactivityMessage);

             }
             catch (System.TimeoutException toex)
             {
                 throw new COMException(toex.GetType().FullName + "  " + InactivityMessage);
             }
             catch (Exception ex)
             {
                 throw new COMException(ex.GetType().FullName + "  " + ex.Message);
             }
         }

         //--
         public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
         {
             // Returns the service's integer result and error text. After a communication error
             // the session is rebuilt and the same input is sent once more, and an exception from
             // that second attempt propagates unwrapped.
             try
             {
                 object[] l_dataIN = (object[])pDataIN;
                 object[] l_pDataOUT;
                 int l_int = com.EjecutarSQL(l_dataIN, out l_pDataOUT, out pStError);
                 pDataOUT = l_pDataOUT;
                 return l_int;
             }
             catch (System.ServiceModel.FaultException ex)
             {
                 throw new COMException(ex.Message);
             }
             catch (System.ServiceModel.CommunicationException)
             {
                 // para restablecer la conexion en caso de error
                 InicializaServer();             
                 // The input is cast again because the variable from the first cast is scoped to
                 // the try block.
                 object[] l_dataIN = (object[])pDataIN;
                 object[] l_pDataOUT;
                 int l_int = com.EjecutarSQL(l_dataIN, out l_pDataOUT, out pStError);
                 pDataOUT = l_pDataOUT;
                 return l_int;
             }
             catch (System.TimeoutException toex)
             {
                // The statement may have run on the server, so it is not sent again: the session
                // is set up again for the next call and the caller gets the timeout.
                InicializaServer();
                 throw new COMException(toex.GetType().FullName + "  " + InactivityMessage);
            }
             catch (Exception ex)
             {
                 throw new COMException(ex.GetType().FullName + "  " + ex.Message);
             }
         }


       


    }
}
