using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
    [FixedAddressValueType]
    internal static int kt;
    [FixedAddressValueType]
    internal static bool ks;
    [FixedAddressValueType]
    internal static bool kw;
    [FixedAddressValueType]
    internal static bool kz;
    [FixedAddressValueType]
    internal static bool kq;
    /// <summary>
    /// The process-wide exit list: begin and end are stored encoded, as for the app-domain list.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* lj;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* ln;
    [FixedAddressValueType]
    internal static uint lk;
    [FixedAddressValueType]
    internal static uint __scrt_native_dllmain_reason = uint.MaxValue;
    [FixedAddressValueType]
    internal static __scrt_native_startup_state __scrt_current_native_startup_state;

    static unsafe Module1()
    {
        c.LanguageSupport languageSupport;
        ConstructLanguageSupport(&languageSupport);
        try
        {
            Initialize(&languageSupport);
        }
        finally
        {
            DestroyLanguageSupport(&languageSupport);
        }
    }

    // This module always has the process exit list and the C runtime to set up.
    internal static bool pw()
    {
        return true;
    }

    internal static bool px()
    {
        return true;
    }

    internal static void qa()
    {
        if (pw() && !ks)
        {
            _initatexit_m();
            ks = true;
        }
        if (px() && !kz && __scrt_current_native_startup_state == __scrt_native_startup_state.not_initialized)
        {
            __scrt_current_native_startup_state = __scrt_native_startup_state.initialized;
            kw = true;
            kz = true;
        }
        kq = true;
    }

    internal static unsafe void qo(c.LanguageSupport* b)
    {
        if (ShouldInitializeNative())
        {
            InitializeDefaultDomain(b);
        }
        _initatexit_app_domain();
        isModuleLoaded = 1;
        InitializeUninitializer(b);
    }

    internal static unsafe void qr()
    {
        if (IsNativeInitialized())
        {
            ExitCallback(null);
        }
    }

    internal static unsafe void re(object value)
    {
        ValueType handle = GetLockHandle();
        if (handle == null)
        {
            lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
        }
        else
        {
            GCHandle gchandle = (GCHandle)handle;
            gchandle.Target = value;
        }
    }

    internal static object rf()
    {
        ValueType handle = GetLockHandle();
        return handle == null ? null : ((GCHandle)handle).Target;
    }

    internal static unsafe void rg()
    {
        ((GCHandle)GetLockHandle()).Free();
        lockHandle = null;
    }

    internal static unsafe void _app_exit_callback()
    {
        RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain, ref __exit_list_size_app_domain);
    }

    internal static unsafe void _exit_callback()
    {
        RunExitList(ref lj, ref ln, ref lk);
    }

    internal static unsafe void RunExitList(ref delegate*<void>* onexitbegin, ref delegate*<void>* onexitend, ref uint size)
    {
        if (onexitbegin == null)
        {
            return;
        }
        delegate*<void>* begin = (delegate*<void>*)DecodePointer(onexitbegin);
        delegate*<void>* end = (delegate*<void>*)DecodePointer(onexitend);
        try
        {
            while (end > begin)
            {
                end--;
                (*end)();
            }
        }
        finally
        {
            Marshal.FreeHGlobal(new IntPtr(begin));
            onexitbegin = null;
            onexitend = null;
            size = 0u;
            ReleaseLockReference();
        }
    }

    internal static unsafe void __ehvec_dtor(void* ptr, uint size, uint count, delegate*<void*, void> destructor)
    {
        byte* element = (byte*)ptr + (nuint)size * count;
        while (count-- > 0u)
        {
            element -= size;
            destructor(element);
        }
    }
}
