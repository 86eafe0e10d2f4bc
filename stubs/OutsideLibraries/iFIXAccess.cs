// Stand-in for the iFIX access interop assembly (GE Proficy iFIX COM class), which no registry serves.
// The interop type only: the COM class behind it is created by CLSID, which fails where iFIX (or COM,
// as under Mono) is absent.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace iFIXAccess
{
    [ComImport]
    [Guid("6F758241-65F0-4CFB-A64C-BAC2808BEE8B")]
    public class iFIXAccessCls
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool isifixrunning();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float ReadIfixTagFloat(ref string nodeName, ref string tagName, ref string fieldName, ref short platform, ref string errorMessage);
    }
}
