/*
 * Destroys the native engine and zeroes m_imp; the KeepAlive stops the wrapper from being
 * finalized while the native call still runs.
 */
namespace Autodesk.AutoCAD.HLR
{
    public partial class AcMgHlrEngine
    {
        private unsafe void DestroyImp()
        {
            AsdkHlrEngine* imp = GetImpObj();
            if (imp != null)
            {
                Module1.DestroyHlrEngine(imp);
                m_imp = System.IntPtr.Zero;
            }
            System.GC.KeepAlive(this);
        }
    }
}
