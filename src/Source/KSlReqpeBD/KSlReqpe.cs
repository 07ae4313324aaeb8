/*
 * Exposes provider and business calls to COM clients and forwards each one over a WCF channel to a
 * remote service, turning COM variant arguments into object arrays on the way out. Set_Appserver
 * must run first because it builds the channel, and ProgramLogin records the login data;
 * InicializaServer replays both to rebuild a session. Some calls react to lost communication by
 * reconnecting and repeating the request once, while others only report it. Failures caught here
 * reach the caller as COMException, carrying the fault text or the exception type name plus its
 * message or the inactivity notice.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using KactusDiscovery;

namespace KSlReqpeBD
{
    /// <summary>
    /// El objeto de negocio (UserObject) para la instancia
    /// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("206ABC80-4410-4C65-A006-68C157A715B7")]
    [ProgId("KSlReqpeBD.KSlReqpe")]
    public class KSlReqpe : IKSlReqpe, Midas.IAppServer, IDisposable
	{
        /// <summary>
        /// Inactivity notice appended to exception type names on timeouts and, in some methods, on
        /// lost communication; a timeout yields "System.TimeoutException" followed directly by this
        /// text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

		/// <summary>
		/// Public parameterless constructor, as COM activation requires; the instance has no
		/// channel until Set_Appserver is called.
		/// </summary>
		public KSlReqpe()
		{
		}

        #region Variables Globales

        /// <summary>
        /// Remote service channel; null until Set_Appserver runs, and replaced on every later
        /// Set_Appserver, including reconnects from InicializaServer.
        /// </summary>
        private ServiceReference.IAppServerService com;

        /// <summary>
        /// Login input from the last ProgramLogin, kept so InicializaServer can log in again with
        /// the same data; g_data_out and g_Txterror only receive that replay's outputs.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Server and service from the last Set_Appserver, reused when reconnecting.
        /// </summary>
        private string g_servidor;
        private string g_servicio;
        #endregion

        #region Interfaces

        #region "Inicializar Server"

        /// <summary>
        /// Rebuilds the session by creating a fresh channel from the stored server and service,
        /// then repeating the stored login, so Set_Appserver and ProgramLogin must have run before.
        /// Only a login result of 1 throws; ProgramLogin turns communication and timeout failures
        /// into a result of 0, so those pass silently here.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_servidor, g_servicio);  

            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(this.g_Txterror);
            }

        }

        #endregion

        #region "Set_Appserver"

        public void Set_Appserver(string servidor, string servicio)
        {
            g_servidor = servidor;
            g_servicio = servicio;

            // Only the wrapper's Channel is kept; every remote call in this class goes through it.
            this.com = new ServiceWrapper<ServiceReference.IAppServerService>(servidor, servicio).Channel;   
        }

        #endregion

        #region "Midas Members"

        /// <summary>
        /// Sends a delta to the named provider. A communication failure causes one reconnect and a
        /// single repeat of the call, whose own errors are outside any try and reach the caller
        /// unwrapped; a timeout reconnects but still throws, leaving the new session for the next
        /// call.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            Object arrResult;
            try
            {
                arrResult = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null reply becomes DBNull.Value, so the COM caller receives a Null variant
                // rather than an empty one.
                if (arrResult == null)
                {
                    return DBNull.Value;
                }

                return arrResult;
            }
            catch (FaultException err)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // first or service faults would take the reconnect path.
                throw new COMException(err.Message);
			}
            catch (CommunicationException)
            {
                this.InicializaServer();
				arrResult = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

				if (arrResult == null)
				{
					return DBNull.Value;
				}

				return arrResult;
            }
            catch (System.TimeoutException err)
            {
                this.InicializaServer();
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Fetches records from a provider. Unlike AS_ApplyUpdates, both a communication failure
        /// and a timeout reconnect and repeat the call once with the same normalised arguments.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";

			// Params is turned into the object array the contract requires: an array passes as is,
			// DBNull becomes [""], and any other value v becomes [v], so 5 gives [5].
			if (Params is DBNull) Params = "";
			object[] arrParams;
			if (Params is object[] && !(Params is DBNull))
			{
				arrParams = (object[])Params;
			}
			else
			{
				arrParams = new object[1];
				arrParams[0] = Params;
			}

			Object arrResult;
			try
			{
				arrResult = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
				// The caller's Params is set to an empty string after every successful call;
				// anything the service writes back into arrParams is not copied to it.
				Params = "";
				return arrResult;
			}
			catch (FaultException err)
			{
				throw new COMException(err.Message);
				
			}
			catch (CommunicationException)
			{
                this.InicializaServer();
                arrResult = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return arrResult;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                arrResult = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return arrResult;
            }
            catch (Exception err)
			{
				throw new COMException(err.GetType().FullName + err.Message);
			}
        }

        /// <summary>
        /// Data is cast before the try, so a value that is neither DBNull nor an array raises
        /// InvalidCastException unwrapped; DBNull is sent as [""]. Lost communication reconnects
        /// and repeats once, and a timeout only reports the inactivity notice.
        /// </summary>
        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] arrObjData;
            if (Data is DBNull == false)
            {
                arrObjData = (object[])Data;
            }
            else
            {
                arrObjData = new object[1];
                arrObjData[0] = "";
            }

			try
			{
				return this.com.AS_DataRequest(ProviderName, arrObjData);
			}
			catch (FaultException err)
			{
				throw new COMException(err.Message);
				
			}
			catch (CommunicationException)
			{
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, arrObjData);
            }
            catch (TimeoutException err)
			{
				throw new COMException(err.GetType().FullName + Message);
			}
			catch (Exception err)
			{
				throw new COMException(err.GetType().FullName + err.Message);
			}
        }

        /// <summary>
        /// Lost communication reconnects and repeats the call once, and a timeout reports the
        /// inactivity notice.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
			{
				return this.com.AS_GetProviderNames();
			}
			catch (FaultException err)
			{
				throw new COMException(err.Message);
				
			}
			catch (CommunicationException)
			{
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException err)
			{
				throw new COMException(err.GetType().FullName + Message);
			}
			catch (Exception err)
			{
				throw new COMException(err.GetType().FullName + err.Message);
			}
        }

        /// <summary>
        /// OwnerData goes to the service and back by reference, also on the repeated call after a
        /// reconnect.
        /// </summary>
        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
			{
				return this.com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (FaultException err)
			{
				throw new COMException(err.Message);
				
			}
			catch (CommunicationException)
			{
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException err)
			{
				throw new COMException(err.GetType().FullName + Message);
			}
			catch (Exception err)
			{
				throw new COMException(err.GetType().FullName + err.Message);
			}
        }

        /// <summary>
        /// Row and RequestType are forwarded unchanged; lost communication reconnects and repeats
        /// the call once.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
			{
				return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (FaultException err)
			{
				throw new COMException(err.Message);
				
			}
			catch (CommunicationException)
			{
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException err)
			{
				throw new COMException(err.GetType().FullName + Message);
			}
			catch (Exception err)
			{
				throw new COMException(err.GetType().FullName + err.Message);
			}
        }

        /// <summary>
        /// Unlike the other provider calls, a communication failure is not retried here and is
        /// reported with its own message. Params is forwarded without the normalisation
        /// AS_GetRecords applies.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            	try
				{
					this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
				}
				catch (FaultException err)
				{
					throw new COMException(err.Message);
				}
				catch (CommunicationException err)
				{
                    throw new COMException(err.Message);
				}
                catch (TimeoutException err)
                {
                    throw new COMException(err.GetType().FullName + Message);
                }
                catch (Exception err)
				{
					throw new COMException(err.GetType().FullName + err.Message);
				}
        }

        #endregion

        #region "Kactus Members"

        /// <summary>
        /// Logs in remotely and returns the service's result code. The input is stored before the
        /// cast and call, so even a failed attempt becomes the data InicializaServer replays.
        /// Communication and timeout failures do not throw: they return 0, set p_data_out to the
        /// boxed integer 0 and p_txtError to the exception message.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                this.g_data_in = p_data_in;

                // Input that is not an object array throws InvalidCastException, which the final
                // catch wraps with its message only.
                object[] arrParams = (object[])p_data_in;

                object[] arrOutData;
                int intRetVal = this.com.ProgramLogin(arrParams, out arrOutData, out p_txtError);

                p_data_out = arrOutData;

                return intRetVal;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
                
            }
            catch (CommunicationException err)
            {
                p_data_out = 0;
                p_txtError = err.Message;
                return 0;
            }
            catch (TimeoutException err)
            {
                p_data_out = 0;
                p_txtError = err.Message;
                return 0;
            }
            catch (Exception err)
            {
                throw new COMException(err.Message);
            }

        }

        /// <summary>
        /// DBNull input becomes [""]; other input is cast before the try, so a non-array raises
        /// InvalidCastException without COMException wrapping. No failure is retried, and lost
        /// communication and timeout both report the inactivity notice.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] arrParams;

            if (pDataIN is DBNull)
            {
                arrParams = new object[1];
                arrParams[0] = "";
            }
            else
            {
                arrParams = (object[])pDataIN;    
            }
            

            try
            {
                object[] arrDataOut;

                int intRetVal = this.com.Generic(arrParams, out arrDataOut);

                pDataOUT = arrDataOut;

                return intRetVal;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
                
            }
            catch (CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + Message);   
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }           

        }

        /// <summary>
        /// Failures are not retried; the wrapped text puts two spaces between the type name and the
        /// detail.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
                
            }
            catch (CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        /// <summary>
        /// Forwards the program code with no reply; error handling matches BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
                
            }
            catch (CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        /// <summary>
        /// The program variant must hold an object array; the service's result array is returned
        /// through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;

                object[] arrObjeto;
                this.com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrObjeto);

                pDataOUT = arrObjeto;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
                
            }
            catch (CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged; a non-array input is reported through
        /// the final catch.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] arrParams = (object[])pDataIN;

                return this.com.GenerarRMT(arrParams);
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
                
            }
            catch (CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        /// <summary>
        /// Sends the object-array input with no reply, and no failure is retried.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] arrParams = (object[])pDataIN;

                this.com.AsignaEmpresa(arrParams); 
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
                
            }
            catch (CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        /// <summary>
        /// Returns the service's code, with results in pDataOUT and error text in pStError. Lost
        /// communication reconnects and repeats the whole call once with the same input; a timeout
        /// reconnects and then throws.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrParamsIN = (object[])pDataIN;

                object[] arrParamsOUT;
                int intRetVal = this.com.EjecutarSQL(arrParamsIN, out arrParamsOUT, out pStError); 

                pDataOUT = arrParamsOUT;

                return intRetVal;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
                
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The cast is repeated because the try block's locals are out of scope in this
                // catch.
                object[] arrParamsIN = (object[])pDataIN;

                object[] arrParamsOUT;
                int intRetVal = this.com.EjecutarSQL(arrParamsIN, out arrParamsOUT, out pStError);

                pDataOUT = arrParamsOUT;

                return intRetVal;
            }
            catch (TimeoutException err)
            {
                this.InicializaServer();
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        /// <summary>
        /// Calls the named remote function with object-array arguments; lost communication and
        /// timeout both report the inactivity notice without retrying.
        /// </summary>
        public int ExecRemoteFunction(string FunctionName, Object pDataIn, out Object pDataOut, out string pStError)
        {
            try
            {
                object[] arrParams = (object[])pDataIn;

                object[] arrObjeto;

                int intRetVal = this.com.ExecRemoteFunction(FunctionName, arrParams, out arrObjeto, out pStError);

                pDataOut = arrObjeto;

                return intRetVal;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
                
            }
            catch (CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        #endregion
        #endregion

        #region Event Handlers

        private void OnChannelFaulted(Object sender, EventArgs e)
        {
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the channel. Closing a faulted WCF channel throws, so a faulted one is aborted
        /// instead and any other is closed. Nothing happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                    return;
                }

                ((IClientChannel)this.com).Close();
            }
        }

        #endregion
    }
}
