/*
 * Declares the COM-visible contract, under a fixed interface GUID, for the login, generic request,
 * server date, program path, SQL and related calls. KNmCaaut implements it by forwarding each call
 * over a WCF channel and turning failures into COMException.
 */
using System;

// estos son necesarios para volver comVisible y pueda usarse en x++
using System.Runtime.InteropServices;
namespace KNmCaautBD
{
    [ComVisible(true)]
    [Guid("61659432-7D59-42C0-A626-19229976A4E1")]
    public interface IComAppServer
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
