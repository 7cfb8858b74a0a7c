/*
 * Declares the COM-visible operations that KIgPindm forwards to a WCF session; Set_Appserver must
 * run first because it creates the channel all the others use.
 */
using System;
using System.Runtime.InteropServices;

namespace KIgPindmBD
{
	[ComVisible(true)]
	[Guid("324BC652-450F-419A-9619-33683B5D7607")]
    public interface IKIgPindm
	{
        void Set_Appserver(string pStEmpresa, string pStUsuario);
		/// <summary>
		/// Returns 1 on a failed login, also for communication errors or timeouts; the input is
		/// kept so reconnects can replay it.
		/// </summary>
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams,string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);        
        
	
	}
}
