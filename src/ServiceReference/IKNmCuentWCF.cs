namespace KNmCuentBD.ServiceReference
{
    using System;
    using System.CodeDom.Compiler;
    using System.ServiceModel;

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName="ServiceReference.IKNmCuentWCF", Namespace="http://kactus", SessionMode=SessionMode.Required)]
    public interface IKNmCuentWCF
    {
        [OperationContract(Action="http://kactus/IKNmCuentWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmCuentWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        [OperationContract(Action="http://kactus/IKNmCuentWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmCuentWCF/AS_ApplyUpdatesResponse"), ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKNmCuentWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmCuentWCF/AS_DataRequestResponse"), ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        [OperationContract(Action="http://kactus/IKNmCuentWCF/AS_Execute", ReplyAction="http://kactus/IKNmCuentWCF/AS_ExecuteResponse"), ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKNmCuentWCF/AS_GetParams", ReplyAction="http://kactus/IKNmCuentWCF/AS_GetParamsResponse"), ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKNmCuentWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmCuentWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        [OperationContract(Action="http://kactus/IKNmCuentWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmCuentWCF/AS_GetRecordsResponse"), ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKNmCuentWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmCuentWCF/AS_RowRequestResponse"), ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKNmCuentWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmCuentWCF/AsignaEmpresaResponse"), ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        [OperationContract(Action="http://kactus/IKNmCuentWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmCuentWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();
        [OperationContract(Action="http://kactus/IKNmCuentWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmCuentWCF/BuscarPathProgramaArregloResponse"), ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        [OperationContract(Action="http://kactus/IKNmCuentWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmCuentWCF/EjecutarSQLResponse"), ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        [OperationContract(Action="http://kactus/IKNmCuentWCF/Generic", ReplyAction="http://kactus/IKNmCuentWCF/GenericResponse"), ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        [ServiceKnownType(typeof(object[])), OperationContract(Action="http://kactus/IKNmCuentWCF/GenerarRMT", ReplyAction="http://kactus/IKNmCuentWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        [ServiceKnownType(typeof(object[])), OperationContract(Action="http://kactus/IKNmCuentWCF/ProgramLogin", ReplyAction="http://kactus/IKNmCuentWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
