/*
 * Declares the COM-visible contract, fixed by its Guid, that KNmCuent exposes beside IAppServer.
 * Data travels in plain object parameters, which COM clients fill with VARIANT values. KNmCuent
 * casts them to object[] before forwarding them to the service.
 */
namespace KNmCuentBD
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true), Guid("BD6EB483-5BC9-45F7-9CDB-614D7F2F1D75")]
    public interface IKNmCuent
    {
        void ActualizarSalidas(string pStCodProg);
        void AsignaEmpresa(object pDataIN);
        DateTime BuscarFechaServidor();
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Generic(object pDataIN, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        void Set_Appserver(string valueA, string valueB);
    }
}
