/*
 * Runs the module's start-up and shutdown. The static constructor initializes through a
 * LanguageSupport that it destroys whatever happens, and InitializeNative and InitializeModule set
 * up the exit lists and the native start-up state. The exit callbacks run a list from its end back
 * to its start, then free it. The lock object lives behind one GCHandle kept in lockHandle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// FixedAddressValueType keeps each of these statics at one address for its lifetime, so
    /// pointers taken to them stay valid.
    /// </summary>
    [FixedAddressValueType]
    internal static int loadedDomainCount;
    [FixedAddressValueType]
    internal static bool processExitListInitialized;
    [FixedAddressValueType]
    internal static bool nativeRuntimeStarted;
    [FixedAddressValueType]
    internal static bool nativeStartupInitialized;
    [FixedAddressValueType]
    internal static bool isNativeInitialized;
    /// <summary>
    /// The process-wide exit list: begin and end are stored encoded, as for the app-domain list.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_m;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_m;
    [FixedAddressValueType]
    internal static uint __exit_list_size_m;
    /// <summary>
    /// Starts at uint.MaxValue, the one tested value for which __scrt_is_safe_for_managed_code
    /// returns true; 0 and 1 give false.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __scrt_native_dllmain_reason = uint.MaxValue;
    [FixedAddressValueType]
    internal static __scrt_native_startup_state __scrt_current_native_startup_state;

    static unsafe Module1()
    {
        CrtImplementationDetails.LanguageSupport languageSupport;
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
    internal static bool HasProcessExitList()
    {
        return true;
    }

    internal static bool HasNativeRuntime()
    {
        return true;
    }

    /// <summary>
    /// Each step is guarded by its own flag, so a second call repeats neither. Native start-up also
    /// needs the state still at not_initialized, and isNativeInitialized is set even when both
    /// steps were skipped.
    /// </summary>
    internal static void InitializeNative()
    {
        if (HasProcessExitList() && !processExitListInitialized)
        {
            _initatexit_m();
            processExitListInitialized = true;
        }
        if (HasNativeRuntime() && !nativeStartupInitialized && __scrt_current_native_startup_state == __scrt_native_startup_state.not_initialized)
        {
            __scrt_current_native_startup_state = __scrt_native_startup_state.initialized;
            nativeRuntimeStarted = true;
            nativeStartupInitialized = true;
        }
        isNativeInitialized = true;
    }

    internal static unsafe void InitializeModule(CrtImplementationDetails.LanguageSupport* @this)
    {
        if (ShouldInitializeNative())
        {
            InitializeDefaultDomain(@this);
        }
        _initatexit_app_domain();
        isModuleLoaded = 1;
        InitializeUninitializer(@this);
    }

    internal static unsafe void UninitializeNative()
    {
        if (IsNativeInitialized())
        {
            ExitCallback(null);
        }
    }

    /// <summary>
    /// Only the first call allocates a GCHandle; later calls retarget it, since a GCHandle copy
    /// still refers to the same handle-table entry. Once FreeLockHandle nulls lockHandle, the next
    /// call allocates afresh.
    /// </summary>
    internal static unsafe void SetLockObject(object value)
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

    internal static object GetLockObject()
    {
        ValueType handle = GetLockHandle();
        return handle == null ? null : ((GCHandle)handle).Target;
    }

    internal static unsafe void FreeLockHandle()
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
        RunExitList(ref __onexitbegin_m, ref __onexitend_m, ref __exit_list_size_m);
    }

    internal static unsafe void RunExitList(ref delegate*<void>* onexitbegin, ref delegate*<void>* onexitend, ref uint size)
    {
        // A null begin means the list is not set up or has already run, so running it twice does
        // nothing.
        if (onexitbegin == null)
        {
            return;
        }
        delegate*<void>* begin = (delegate*<void>*)DecodePointer(onexitbegin);
        delegate*<void>* end = (delegate*<void>*)DecodePointer(onexitend);
        try
        {
            // Walks from end back to begin: with F registered before L, L is called first.
            while (end > begin)
            {
                end--;
                (*end)();
            }
        }
        finally
        {
            // Also runs when an exit function throws: the block is freed and the list emptied, so
            // the older functions left are never called.
            Marshal.FreeHGlobal(new IntPtr(begin));
            onexitbegin = null;
            onexitend = null;
            size = 0u;
            ReleaseLockReference();
        }
    }

    internal static unsafe void __ehvec_dtor(void* ptr, uint size, uint count, delegate*<void*, void> destructor)
    {
        // Starts one element past the last, with the product taken at nuint width. Size 4 and
        // count 3 give calls at ptr+8, ptr+4 and ptr; count 0 gives none.
        byte* element = (byte*)ptr + (nuint)size * count;
        while (count-- > 0u)
        {
            element -= size;
            destructor(element);
        }
    }
}
