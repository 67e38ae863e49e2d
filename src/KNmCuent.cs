/*
 * Exposes a remote WCF service to COM clients. KNmCuent implements IKNmCuent and the Midas
 * IAppServer methods by forwarding their calls to a session channel and turning most failures into
 * COMException. Set_Appserver must run first to build the channel, then ProgramLogin, whose input
 * is kept. Both stored values let InicializaServer rebuild the channel and replay the login after
 * a dropped connection. Some methods then retry their call once, while others only report the
 * failure, many adding the fixed Message text. Dispose closes or aborts the channel.
 */
namespace KNmCuentBD
{
    using Midas;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// AutoDual publishes every public member, including the AS_ methods, through a dual class
    /// interface, and the ProgId is the name COM clients use to create the object.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("C093A15B-B5BB-4232-BE20-1092C6B2103D"), ProgId("KNmCuentBD.KNmCuent")]
    public class KNmCuent : IKNmCuent, IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs, and replaced on every reconnect. A call made before
        /// Set_Appserver raises NullReferenceException inside the try, and the general catch turns
        /// it into a COMException.
        /// </summary>
        private ServiceReference.IKNmCuentWCF com;
        /// <summary>
        /// Login payload replayed by InicializaServer; ProgramLogin overwrites it on every call,
        /// even one that later fails.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Only InicializaServer reads these two, to judge the replayed login and to supply the
        /// error text it raises.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and port kept from the last Set_Appserver call, so a reconnect can rebuild the same
        /// address.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Fixed user text appended to COMException messages for timeouts and, in several methods,
        /// communication failures.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// A null result becomes DBNull.Value, so COM callers get a null VARIANT rather than an
        /// empty one. Both communication failures and timeouts lead to one reconnect-and-retry.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object obj2 = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj2 == null)
                {
                    return DBNull.Value;
                }
                return obj2;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                // Service faults keep their own message, without the exception type name that the
                // other catch clauses add.
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // An exception from InicializaServer or from the retried call is not handled by
                // the later catch clauses of this try, so it leaves the method unwrapped.
                this.InicializaServer();
                object obj3 = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj3 == null)
                {
                    return DBNull.Value;
                }
                return obj3;
            }
            catch (TimeoutException)
            {
                // Unlike most methods here, a timeout is retried the same way instead of being
                // reported with Message.
                this.InicializaServer();
                object obj4 = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj4 == null)
                {
                    return DBNull.Value;
                }
                return obj4;
            }
            catch (Exception exception2)
            {
                // Type name and message are joined with no separator, e.g.
                // "System.InvalidCastException" followed directly by the message text.
                throw new COMException(exception2.GetType().FullName + exception2.Message);
            }
        }

        /// <summary>
        /// A DBNull Data, which is a null VARIANT from COM, becomes the one-element array { "" }
        /// because the contract needs object[]. Any other value must be an object[]. The cast runs
        /// before the try, so a wrong type raises InvalidCastException without a COMException
        /// wrapper.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrDataIN;
            if (!(Data is DBNull))
            {
                arrDataIN = (object[])Data;
            }
            else
            {
                arrDataIN = new object[1];
                arrDataIN[0] = "";
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, arrDataIN);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                // One retry on the rebuilt channel, reusing the already converted arrDataIN.
                return this.com.AS_DataRequest(ProviderName, arrDataIN);
            }
            catch (TimeoutException exception2)
            {
                // Timeouts are not retried here; the caller gets the type name, a space and
                // Message.
                throw new COMException(exception2.GetType().FullName + " " + this.Message);
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

        /// <summary>
        /// Params and OwnerData go by reference, so values the service changes flow back to the COM
        /// caller. No reconnect happens here, and a communication failure keeps the raw WCF
        /// message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                throw new COMException(exception2.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + " " + this.Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + exception4.Message);
            }
        }

        /// <summary>
        /// OwnerData travels by reference both ways. A communication failure leads to one reconnect
        /// and retry; a timeout is reported with Message.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exception2)
            {
                throw new COMException(exception2.GetType().FullName + " " + this.Message);
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_GetParams: one retry after reconnecting on communication failure, no
        /// retry on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException exception2)
            {
                throw new COMException(exception2.GetType().FullName + " " + this.Message);
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

        /// <summary>
        /// Null CommandText becomes "" before the call.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull Params is first replaced by "", which is then wrapped like any non-array
            // value. Examples: DBNull gives { "" }, 5 gives { 5 }, and an object[] passes
            // unchanged.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] arrParams;
            object obj2;
            if ((Params is object[]) && !(Params is DBNull))
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            try
            {
                obj2 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // The caller's Params is reset to "" rather than set to the service-updated
                // arrParams, so only OwnerData and RecsOut carry returned values back.
                Params = "";
                return obj2;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // One retry after reconnecting; arrParams has already been converted, so the same
                // payload is sent again.
                this.InicializaServer();
                object obj3 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return obj3;
            }
            catch (TimeoutException exception2)
            {
                throw new COMException(exception2.GetType().FullName + " " + this.Message);
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

        /// <summary>
        /// Forwards the row request; one retry after reconnecting on communication failure, while a
        /// timeout is reported with Message.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exception2)
            {
                throw new COMException(exception2.GetType().FullName + " " + this.Message);
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

	    public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
	    {
		    try
		    {
			    // Kept before the service call, so InicializaServer replays the most recent
			    // payload, whatever this call's outcome.
			    this.g_data_in = p_data_in;
			    object[] pDataOUT;
			    // The cast runs inside the try, so a non-array input reaches the caller as a
			    // COMException carrying only the cast's message. InicializaServer treats a return
			    // of 1 as a failed login.
			    int num = this.com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
			    p_data_out = pDataOUT;
			    return num;
		    }
		    catch (System.ServiceModel.FaultException exception)
		    {
			    throw new COMException(exception.Message);
		    }
		    catch (System.ServiceModel.CommunicationException exception2)
		    {
			    // Failures are reported through the out values instead of an exception; the 0 in
			    // p_data_out lets InicializaServer tell them from a login the service answered.
			    p_data_out = 0;
			    p_txtError = exception2.Message;
			    return 0;
		    }
		    catch (TimeoutException exception3)
		    {
			    // Timeouts take the same path: a 0 return, 0 in p_data_out, and the exception text
			    // in p_txtError.
			    p_data_out = 0;
			    p_txtError = exception3.Message;
			    return 0;
		    }
		    catch (Exception exception4)
		    {
			    // Only the message is passed here, without the type name that other methods
			    // prepend.
			    throw new COMException(exception4.Message);
		    }
	    }

        /// <summary>
        /// DBNull input becomes { "" }. For any other value the cast runs before the try, so a
        /// non-array raises InvalidCastException unwrapped.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrDataIN;
            if (pDataIN is DBNull)
            {
                arrDataIN = new object[1];
                arrDataIN[0] = "";
            }
            else
            {
                arrDataIN = (object[])pDataIN;
            }
            try
            {
                object[] arrDataOUT;
                int num = this.com.Generic(arrDataIN, out arrDataOUT);
                pDataOUT = arrDataOUT;
                return num;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                // No reconnect here. Communication failures and timeouts both give the type name
                // followed directly by Message, with no space between them.
                throw new COMException(exception2.GetType().FullName + this.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + this.Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + exception4.Message);
            }
        }

        /// <summary>
        /// Returns the service's DateTime without retrying. Non-fault failures join type name and
        /// text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // No reconnect for this call; a lost connection or timeout surfaces as a
                // COMException with Message.
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrDataOUT;
                // The cast of pArrPrograma runs inside the try, so a non-array input becomes a
                // COMException naming InvalidCastException.
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrDataOUT);
                pDataOUT = arrDataOUT;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The input cast runs inside the try, and failures are reported without any retry.
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same reporting as GenerarRMT: the cast runs inside the try and nothing is
                // retried.
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, EjecutarSQL retries once after reconnecting on both communication
        /// failures and timeouts. Each retry recasts pDataIN.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrDataOUT;
                int num = this.com.EjecutarSQL((object[])pDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT;
                return num;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                object[] arrDataOUT;
                // An exception from this retry or from InicializaServer escapes unwrapped, because
                // sibling catch clauses do not catch exceptions thrown inside a catch block.
                int num = this.com.EjecutarSQL((object[])pDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT;
                return num;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object[] arrDataOUT;
                int num = this.com.EjecutarSQL((object[])pDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT;
                return num;
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + exception3.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the stored address values, then replays the stored login. A
        /// return code of 1, or a communication failure or timeout (ProgramLogin then returns 0
        /// with 0 as its data), is treated as failure and raised with the error text.
        /// Set_Appserver and ProgramLogin must both have succeeded before, or this replays null
        /// values.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_host, this.g_port);
            // ProgramLogin here writes g_data_in back with the same value. The is-int test detects
            // the 0 its catch blocks place in p_data_out, while an answered login leaves an
            // object[] or null there. Example: a timeout during the replay returns 0 and sets
            // g_data_out to 0, so the COMException carries the timeout text. A service fault
            // during the replay is already thrown by ProgramLogin as a COMException.
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1 || this.g_data_out is int)
            {
                // Raising here stops the caller's retry, so the original call is not repeated on a
                // channel without a login.
                throw new COMException(this.g_Txterror);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Stores the host (valueA) and port (valueB) so InicializaServer can rebuild the channel
        /// later. Each call aborts the previous channel, often faulted, before replacing it.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            this.g_host = valueA;
            this.g_port = valueB;
            // Abort rather than Close, because WCF's Close throws on a faulted channel and would
            // block the reconnect.
            if (this.com != null)
            {
                ((System.ServiceModel.IClientChannel)this.com).Abort();
            }
            // The new channel must also be an IClientChannel, because this method and Dispose cast
            // com to that type.
            this.com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmCuentWCF>(valueA, valueB).Channel;
        }

        /// <summary>
        /// Faulted channels are aborted because Close would throw on them. Other states close
        /// normally, which ends the session that the contract requires.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((System.ServiceModel.IClientChannel)this.com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)this.com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)this.com).Close();
                }
            }
        }
    }
}
