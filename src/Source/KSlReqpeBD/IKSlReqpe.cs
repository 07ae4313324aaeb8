/*
 * Declares the COM-visible contract, under a fixed GUID, through which COM clients reach the
 * remote business service. Values cross as Object variants. The implementation needs Set_Appserver
 * called first to open the channel, and most other calls expect object arrays inside those
 * variants.
 */
using System;
using System.Runtime.InteropServices;

namespace KSlReqpeBD
{
    [ComVisible(true)]
    [Guid("915B96DC-4836-4EF4-A2C0-D7D4E0E403B0")]
	public interface IKSlReqpe
	{
        void Set_Appserver(string servidor, string servicio);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
        int ExecRemoteFunction(string FunctionName, Object pDataIn, out Object pDataOut, out string pStError);
	}
}
