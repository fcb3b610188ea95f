namespace Autodesk.AutoCAD.HLR
{
    public partial class AcMgHlrEngine
    {
        private void DestroyImp()
        {
            // Same form as AcMgHlrCollector.DestroyImp: m_imp is an IntPtr, so the cast yields null.
            System.IDisposable mysackManaged = (object)m_imp as System.IDisposable;
            if (mysackManaged != null)
            {
                mysackManaged.Dispose();
            }
            System.GC.KeepAlive(this);
        }
    }
}
