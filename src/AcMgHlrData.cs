/*
 * Wraps a native AsdkHlrData pointer in a managed object: the pointer is stored at construction,
 * returned either as an IntPtr or as a typed unsafe pointer, and disposal runs the managed release
 * step and then suppresses finalization.
 */
using System;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.HLR
{
public class AcMgHlrData : IDisposable
{
    virtual protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // The managed release runs only on the Dispose(true) path; a call with disposing false
        // does nothing here.
        if (disposing)
        {
            this.ReleaseManagedResources();
        }
    }

    #region Unmanaged handle
    private IntPtr m_imp;
    public IntPtr UnmanagedObject
    {
        get
        {
            // KeepAlive keeps this wrapper reachable until the pointer has been read.
            GC.KeepAlive(this);
            return this.m_imp;
        }
    }

    #endregion

    #region Conversion AcMgHlrData* <=> AsdkHlrData*
    unsafe internal AsdkHlrData* GetImpObj()
    {
        GC.KeepAlive(this);
        return (AsdkHlrData*)this.m_imp.ToPointer();
    }
    #endregion

    #region Constructors
    /// <summary>
    /// The pointer is stored exactly as given, so IntPtr.Zero is kept as zero.
    /// </summary>
    public AcMgHlrData(IntPtr unmanagedPointer)
    {
        this.m_imp = unmanagedPointer;
    }

    protected unsafe AcMgHlrData()
    {
    }
    #endregion Constructors

    #region Disposable

    private void ReleaseManagedResources()
    {
    }

    public void Dispose()
    {
        Dispose(true);
        // Dispose(true) has already run, so the runtime is told not to finalize this object.
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }

    #endregion
}
}
