// Stand-in for the Midas type library's interop assembly, which can't be had here: only the
// data-provider interface that the desktop client's data layer calls, in the form KNmBecon implements it.
using System.Runtime.InteropServices;

namespace Midas
{
    public interface IAppServer
    {
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, [MarshalAs(UnmanagedType.Struct)] ref object OwnerData);

        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, [MarshalAs(UnmanagedType.Struct)] ref object Params, [MarshalAs(UnmanagedType.Struct)] ref object OwnerData);

        object AS_DataRequest(string ProviderName, [MarshalAs(UnmanagedType.Struct)] object Data);

        object AS_GetProviderNames();

        object AS_GetParams(string ProviderName, [MarshalAs(UnmanagedType.Struct)] ref object OwnerData);

        object AS_RowRequest(string ProviderName, [MarshalAs(UnmanagedType.Struct)] object Row, int RequestType, [MarshalAs(UnmanagedType.Struct)] ref object OwnerData);

        void AS_Execute(string ProviderName, string CommandText, [MarshalAs(UnmanagedType.Struct)] ref object Params, [MarshalAs(UnmanagedType.Struct)] ref object OwnerData);
    }
}
