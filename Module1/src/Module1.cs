/*
 * Two groups of code share one partial class. The first is start-up and shutdown bookkeeping for a
 * mixed native and managed module, built on static state that stays at a fixed address. Initialize
 * counts the domain and records a failure message at each stage, and DomainUnload or Cleanup undo
 * that count. The last domain out tears down per-process and native state. The second group is a
 * network profile database held in one native block (g_pVANetworkProfileDatabase). Each public
 * wrapper forwards to an m_ worker that first reloads the list from its file, then edits
 * fixed-size records by byte offset and writes the list back.
 */
using CrtImplementationDetails;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal partial class Module1
{
    /// <summary>
    /// Set to 1 by DomainUnload through Interlocked.Exchange, so the per-domain teardown runs once
    /// even though the handler is attached to two events; ResetAppDomainUninitialized puts it back
    /// to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int s_appDomainUninitialized;

    /// <summary>
    /// Progress of per-domain initialization; ResetPerAppDomainState returns it to
    /// Progress.State.Init.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State s_perAppDomainState;

    /// <summary>
    /// Cleared by ResetIsDefaultDomain.
    /// </summary>
    [FixedAddressValueType]
    internal static bool s_isDefaultDomain;

    /// <summary>
    /// Progress of native initialization; ResetNativeState returns it to Init.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State s_nativeState;

    /// <summary>
    /// Must be non-zero before DomainUnload does any teardown, so a domain whose setup never got
    /// this far is not uninitialized; ResetAppDomainInitialized clears it.
    /// </summary>
    [FixedAddressValueType]
    internal static int s_appDomainInitialized;

    /// <summary>
    /// Progress of vtable setup; ResetVtablesState returns it to Init.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State s_vtablesState;

    /// <summary>
    /// Progress of per-process initialization; ResetPerProcessState returns it to Init.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State s_perProcessState;

    /// <summary>
    /// Capacity, in entries, of the per-domain exit list; _initatexit_app_domain sets it to 0x20
    /// when it allocates the list.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// Start of the per-domain exit list, stored as the value returned by _encode_pointer rather
    /// than a raw address.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// End of the used part of the per-domain exit list; it equals the begin pointer when the list
    /// is empty, as _initatexit_app_domain leaves it.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Raw GCHandle value of the init context; null means no context is set, which GetInitContext
    /// reports as a null result.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* s_initContext;

    /// <summary>
    /// Number of outstanding AcquireInitContext/AddInitContextReference calls; the release methods
    /// clear the context when it falls to zero.
    /// </summary>
    [FixedAddressValueType]
    internal static int s_initContextRefCount;

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* _getFiberPtrId();

        /// <summary>
        /// Entry point of the C runtime that reports a runtime error by number.
        /// </summary>
        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="_amsg_exit")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern void _amsg_exit(int errorNumber);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static extern void __security_init_cookie();

        /// <summary>
        /// Win32 Sleep, taking the delay in milliseconds.
        /// </summary>
        [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true, EntryPoint ="Sleep")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern void Sleep(uint milliseconds);

        /// <summary>
        /// Wraps the failing exception as the inner exception so its details survive the module
        /// load failure.
        /// </summary>
        public static void ThrowModuleLoadException(string errorMessage, Exception innerException)
        {
            throw new Exception(errorMessage, innerException);
        }

        public static void ThrowModuleLoadException(string errorMessage)
        {
            throw new Exception(errorMessage);
        }

        /// <summary>
        /// Fallback when no stage message or cause is available.
        /// </summary>
        public static void ThrowModuleLoadFailure()
        {
            throw new Exception("The C++ module failed to load.");
        }

        /// <summary>
        /// Used when cleanup itself fails after a load failure: the message comes from the cleanup
        /// exception when there is one, otherwise a fixed text, and the inner exception stays the
        /// original load failure.
        /// </summary>
        public static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
        {
            throw new Exception((nestedException != null) ? nestedException.Message : "The C++ module failed to load while handling an earlier failure.", innerException);
        }

        /// <summary>
        /// Attaches the same handler to both DomainUnload and ProcessExit, so it can fire twice;
        /// DomainUnload guards against that with s_appDomainUninitialized.
        /// </summary>
        public static void RegisterModuleUninitializer(EventHandler handler)
        {
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        /// <summary>
        /// C runtime _cexit: runs the runtime's exit processing without ending the process;
        /// UninitializeDefaultDomainCallback calls it only when native start-up happened here.
        /// </summary>
        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="_cexit")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern void _cexit();

        /// <summary>
        /// C runtime pointer encoding; the exit-list pointers are kept in this encoded form and
        /// must go through _decode_pointer before use.
        /// </summary>
        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="_encode_pointer")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe void* _encode_pointer(void* pointer);

        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="_decode_pointer")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe void* _decode_pointer(void* pointer);

        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="_encoded_null")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe void* _encoded_null();

        /// <summary>
        /// C runtime filter used during frame unwinding; it takes the Win32 exception pointer
        /// record.
        /// </summary>
        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="__FrameUnwindFilter")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* exceptionPointers);

        /// <summary>
        /// Bound to malloc despite its name, so memory from it must be released with free (the
        /// delete binding below), never with a managed allocator.
        /// </summary>
        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="malloc")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe void* @new(uint size);

        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="fclose")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe int fclose(_iobuf* stream);

        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="fwrite")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe uint fwrite(void* buffer, uint size, uint count, _iobuf* stream);

        /// <summary>
        /// Bound to free; RemoveLists and _Dtor_VANetworkProfileDatabase release native blocks
        /// through it, so those blocks must come from malloc.
        /// </summary>
        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="free")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe void delete(void* pointer);

        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="fread")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe uint fread(void* buffer, uint size, uint count, _iobuf* stream);

        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="memset")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe void* memset(void* destination, int value, uint count);

        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="fopen")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe _iobuf* fopen(sbyte* fileName, sbyte* mode);

        /// <summary>
        /// Standard strncpy: copies at most count bytes, pads the rest with zeros when the source
        /// is shorter, and adds no terminator when the source fills all count bytes.
        /// </summary>
        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="strncpy")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe sbyte* strncpy(sbyte* destination, sbyte* source, uint count);

        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="strcpy")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe sbyte* strcpy(sbyte* destination, sbyte* source);

        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="rewind")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe void rewind(_iobuf* stream);

        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="strlen")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe uint strlen(sbyte* text);

        /// <summary>
        /// Standard strncmp: compares at most count bytes and stops early at a terminator; 0 means
        /// equal.
        /// </summary>
        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint ="strncmp")]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        public static extern unsafe int strncmp(sbyte* first, sbyte* second, uint count);

    /// <summary>
    /// A DllMain reason of uint.MaxValue is the marker for "not inside DllMain"; any other value
    /// means a loader callback is in progress.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInDllMain()
    {
        return (__native_dllmain_reason != uint.MaxValue);
    }

    /// <summary>
    /// Reason 1 is the Windows process-attach notification.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInProcessAttach()
    {
        return (__native_dllmain_reason == 1);
    }

    /// <summary>
    /// Reason 0 is the Windows process-detach notification.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInProcessDetach()
    {
        return (__native_dllmain_reason == 0);
    }

    /// <summary>
    /// uint.MaxValue again marks "not inside"; any other value means the vcclrit path is active.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInVcclrit()
    {
        return (__native_vcclrit_reason != uint.MaxValue);
    }

    /// <summary>
    /// Decides whether managed code may run given the current loader callback.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsSafeForManagedCode()
    {
        // Outside DllMain there is no loader restriction.
        if (__native_dllmain_reason == uint.MaxValue)
        {
            return true;
        }
        // Inside the vcclrit path managed code is allowed regardless of the DllMain reason.
        if (__native_vcclrit_reason != uint.MaxValue)
        {
            return true;
        }
        // Inside DllMain, only reasons other than process attach (1) and detach (0) are allowed;
        // for example, reason 2 returns true and reason 1 returns false.
        return (__native_dllmain_reason != 1) && (__native_dllmain_reason != 0);
    }

    /// <summary>
    /// Ignores its cookie and always returns 0; the KeepAlive call touches no module state.
    /// </summary>
    internal unsafe static int DoNothing(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when a part of the module that exists still lacks its setup.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        // The native part counts as needing setup only while the native start-up state is still
        // __uninitialized, so native start-up that already began elsewhere is not repeated.
        if ((HasPerProcess() && !s_initializedPerProcess) || (HasNative() && !s_initializedNative && __native_startup_state == __enative_startup_state.__uninitialized))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reports whether this domain was entered, which is what decides if teardown is owed.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsUninitialization()
    {
        return s_domainEntered;
    }

    internal static void ResetAppDomainInitialized()
    {
        s_appDomainInitialized = 0;
    }

    internal static void ResetAppDomainUninitialized()
    {
        s_appDomainUninitialized = 0;
    }

    internal static void ResetIsDefaultDomain()
    {
        s_isDefaultDomain = false;
    }

    internal static void ResetVtablesState()
    {
        s_vtablesState = Progress.State.Init;
    }

    internal static void ResetNativeState()
    {
        s_nativeState = Progress.State.Init;
    }

    internal static void ResetPerProcessState()
    {
        s_perProcessState = Progress.State.Init;
    }

    internal static void ResetPerAppDomainState()
    {
        s_perAppDomainState = Progress.State.Init;
    }

    /// <summary>
    /// Stores the stage message first, so any exception from the default-domain setup is reported
    /// with this text by Initialize.
    /// </summary>
    internal unsafe static void InitializeDefaultAppDomain(LanguageSupport* supp)
    {
        CreateExceptionMessage((ExceptionMessageHolder*) supp, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        DoInitializeDefaultAppDomain();
    }

    /// <summary>
    /// Registration happens after the message is stored, so a failure here is reported as an
    /// unload-registration failure.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void RegisterUnloadHandler(LanguageSupport* supp)
    {
        CreateExceptionMessage((ExceptionMessageHolder*) supp, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new EventHandler(DomainUnload));
    }

    /// <summary>
    /// Runs the per-domain exit callbacks.
    /// </summary>
    internal static void UninitializeAppDomain()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Tears down per-process state and then, only if this module started the native runtime,
    /// native state; always returns 0.
    /// </summary>
    internal unsafe static int UninitializeDefaultDomainCallback(void* cookie)
    {
        _exit_callback();
        s_initializedPerProcess = false;
        // _cexit runs only when native start-up happened here; it then resets the native start-up
        // state to __uninitialized so NeedsInitialization will ask for setup again.
        if (s_nativeStartedHere)
        {
            _cexit();
            // After this reset, NeedsInitialization can report true again for the native part.
            __native_startup_state = __enative_startup_state.__uninitialized;
            s_nativeStartedHere = false;
        }
        s_initializedNative = false;
        return 0;
    }

    /// <summary>
    /// Handler for both DomainUnload and ProcessExit.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    internal static void DomainUnload(object source, EventArgs arguments)
    {
        // The domain must have finished setup, and the Exchange from 0 to 1 lets only the first of
        // the two events do the teardown; later calls see 1 and return.
        if ((s_appDomainInitialized != 0) && (Interlocked.Exchange(ref s_appDomainUninitialized, 1) == 0))
        {
            // The domain count is lowered before the exit callbacks run; only the call that brings
            // it to zero also tears down the default domain. Example: with two domains counted,
            // the first unload leaves 1 and skips that step.
            bool lastDomain = Interlocked.Decrement(ref s_domainCount) == 0;
            _app_exit_callback();
            if (lastDomain)
            {
                UninitializeDefaultDomain();
            }
        }
    }

    /// <summary>
    /// Undoes the domain count taken by Initialize after a load failure; it mirrors DomainUnload
    /// but runs without its once-only guard.
    /// </summary>
    [DebuggerStepThrough, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void Cleanup(LanguageSupport* supp, Exception innerException)
    {
        try
        {
            // The decrement comes first so lastDomain reflects this domain's removal; 1 becomes 0
            // and triggers default-domain teardown.
            bool lastDomain = Interlocked.Decrement(ref s_domainCount) == 0;
            UninitializeAppDomain();
            if (lastDomain)
            {
                UninitializeDefaultDomain();
            }
        }
        catch (Exception exception)
        {
            // A cleanup failure replaces the original error, but the original travels as the inner
            // exception.
            ThrowNestedModuleLoadException(innerException, exception);
        }
        catch
        {
            // Non-Exception throws carry no message, so the nested helper falls back to its fixed
            // text.
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    /// <summary>
    /// Loads the module for the current domain; on failure it undoes the domain count and throws
    /// with the last stage message stored in supp.
    /// </summary>
    [DebuggerStepThrough, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void Initialize(LanguageSupport* supp)
    {
        // Records whether the count was raised, so cleanup never lowers a count this call did not
        // raise.
        bool domainCounted = false;
        // Marks the region that follows as a constrained execution region before the try.
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            CreateExceptionMessage((ExceptionMessageHolder*) supp, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            // The empty try with the work in finally keeps the increment and the flag update from
            // being split by a thread abort, so domainCounted always matches the count.
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref s_domainCount);
                domainCounted = true;
            }
            // Each stage inside stores its own message in supp, so the message read in the catch
            // names the last stage reached.
            InitializeModule(supp);
        }
        catch (Exception exception)
        {
            // Cleanup runs only when the count was raised; an exception from Cleanup itself goes
            // out as a nested load exception instead of the one below.
            if (domainCounted)
            {
                Cleanup(supp, exception);
            }
            // The thrown exception carries the stage message, with the original exception as its
            // cause.
            ThrowModuleLoadException(GetExceptionMessage((ExceptionMessageHolder*) supp), exception);
        }
        catch
        {
            if (domainCounted)
            {
                Cleanup(supp, null);
            }
            // Non-Exception throws give no inner exception, only the stage message.
            ThrowModuleLoadException(GetExceptionMessage((ExceptionMessageHolder*) supp), null);
        }
    }

    /// <summary>
    /// Prepares supp by putting a fresh GCHandle into its first field and returns the same pointer;
    /// DestroyLanguageSupport must be called later to free it.
    /// </summary>
    internal unsafe static LanguageSupport* CreateLanguageSupport(LanguageSupport* supp)
    {
        AllocateExceptionMessageHandle((ExceptionMessageHolder*) supp);
        return supp;
    }

    /// <summary>
    /// Frees the handle stored by CreateLanguageSupport and zeroes the field.
    /// </summary>
    internal unsafe static void DestroyLanguageSupport(LanguageSupport* supp)
    {
        FreeExceptionMessageHandle((ExceptionMessageHolder*) supp);
    }

    /// <summary>
    /// The holder's first int stores a GCHandle value; the handle starts with a null target and
    /// later receives message strings.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static ExceptionMessageHolder* AllocateExceptionMessageHandle(ExceptionMessageHolder* supp)
    {
        // The handle keeps the string it targets reachable from native memory, which cannot hold a
        // managed reference directly.
        GCHandle handle = GCHandle.Alloc(null);
        *((int*) supp) = (int) GCHandle.ToIntPtr(handle).ToPointer();
        return supp;
    }

    /// <summary>
    /// Reads back the handle value, frees it and zeroes the field; calling it twice would act on a
    /// zero handle value.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void FreeExceptionMessageHandle(ExceptionMessageHolder* supp)
    {
        // Rebuilds the GCHandle from the stored int through the IntPtr conversion.
        GCHandle handle = (GCHandle) new IntPtr(*((int*) supp));
        handle.Free();
        *((int*) supp) = 0;
    }

    /// <summary>
    /// Replaces the handle's target with msg, so each stage overwrites the previous stage's
    /// message.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static ExceptionMessageHolder* CreateExceptionMessage(ExceptionMessageHolder* supp, string msg)
    {
        GCHandle handle = (GCHandle) new IntPtr(*((int*) supp));
        // Only the target changes; the handle value stored in supp stays the same.
        handle.Target = msg;
        return supp;
    }

    /// <summary>
    /// Returns the last message stored with CreateExceptionMessage, or null if none was set since
    /// allocation.
    /// </summary>
    internal unsafe static string GetExceptionMessage(ExceptionMessageHolder* supp)
    {
        GCHandle handle = (GCHandle) new IntPtr(*((int*) supp));
        return (string) handle.Target;
    }

    /// <summary>
    /// Returns the GCHandle boxed as a ValueType, or null when no context is set.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static ValueType GetInitContext()
    {
        if (s_initContext != null)
        {
            // The boxed handle refers to the same object as s_initContext; it is not a new handle.
            return GCHandle.FromIntPtr(new IntPtr(s_initContext));
        }
        return null;
    }

    /// <summary>
    /// Clears the stored pointer before SetInitContextCommon so the new context does not start from
    /// a stale handle.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void SetInitContext(object value)
    {
        s_initContext = null;
        SetInitContextCommon(value);
    }

    /// <summary>
    /// Treats the domain as the default one exactly when GetLockObject returns a non-null object.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDefaultAppDomain()
    {
        return (GetLockObject() != null);
    }

    /// <summary>
    /// Takes one reference on the init context; outside the default domain it first installs a
    /// fresh context object and restarts the count.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void AddInitContextReference()
    {
        // Outside the default domain each call builds a new context object and resets the count to
        // 0, so the increment below leaves it at 1.
        if (!IsDefaultAppDomain())
        {
            object value = new object();
            s_initContext = null;
            SetInitContextCommon(value);
            s_initContextRefCount = 0;
        }
        // In the default domain the count just grows: for example, two calls take it from 0 to 2.
        s_initContextRefCount++;
    }

    /// <summary>
    /// Drops one reference and clears the context when the count reaches zero. An extra call takes
    /// the count below zero, and then the clearing never happens.
    /// </summary>
    [DebuggerStepThrough]
    internal static void RemoveInitContextReference()
    {
        s_initContextRefCount--;
        if (s_initContextRefCount == 0)
        {
            ClearInitContextCommon();
        }
    }

    /// <summary>
    /// Blocks until the lock object's monitor is acquired; pair it with ExitInitContextLock on the
    /// same thread.
    /// </summary>
    [DebuggerStepThrough]
    internal static void EnterInitContextLock()
    {
        Monitor.Enter(GetLockObject());
    }

    [DebuggerStepThrough]
    internal static void ExitInitContextLock()
    {
        Monitor.Exit(GetLockObject());
    }

    /// <summary>
    /// Locks only in the default domain and returns whether the lock was taken, so the caller knows
    /// whether TryExitInitContextLock will release anything.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterInitContextLock()
    {
        bool flag = false;
        // In other domains nothing is locked and false is returned.
        if (IsDefaultAppDomain())
        {
            Monitor.Enter(GetLockObject());
            flag = true;
        }
        return flag;
    }

    /// <summary>
    /// Releases the lock only in the default domain and returns whether it did; it relies on the
    /// matching TryEnter having locked on this thread.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitInitContextLock()
    {
        bool flag = false;
        if (IsDefaultAppDomain())
        {
            Monitor.Exit(GetLockObject());
            flag = true;
        }
        return flag;
    }

    /// <summary>
    /// Takes a reference on the init context, then reports whether the domain is the default one.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AcquireInitContext()
    {
        AddInitContextReference();
        return IsDefaultAppDomain();
    }

    /// <summary>
    /// Same steps as RemoveInitContextReference: decrement, and clear the context at zero.
    /// </summary>
    [DebuggerStepThrough]
    internal static void ReleaseInitContext()
    {
        s_initContextRefCount--;
        if (s_initContextRefCount == 0)
        {
            ClearInitContextCommon();
        }
    }

    /// <summary>
    /// Sets up the module exit list only in the default domain; the result is 1 when it was set up
    /// and 0 otherwise.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static int _initatexit_m()
    {
        int result = 0;
        if (AcquireInitContext())
        {
            // 0x80 = 128 bytes hold 0x20 = 32 entries, 4 bytes per entry; the list start is stored
            // encoded.
            void* pointer = _encode_pointer(Marshal.AllocHGlobal(0x80).ToPointer());
            __onexitbegin_m = (delegate*<void>*) pointer;
            __onexitend_m = (delegate*<void>*) pointer;
            // Begin and end are equal, so the list starts empty with room for 0x20 entries.
            __exit_list_size_m = 0x20;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same allocation as _initatexit_m for the per-domain exit list, but the result is always 1,
    /// whether or not the list was set up.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static int _initatexit_app_domain()
    {
        if (AcquireInitContext())
        {
            void* pointer = _encode_pointer(Marshal.AllocHGlobal(0x80).ToPointer());
            __onexitbegin_app_domain = (delegate*<void>*) pointer;
            __onexitend_app_domain = (delegate*<void>*) pointer;
            __exit_list_size_app_domain = 0x20;
        }
        // Unlike _initatexit_m, success is reported even when AcquireInitContext returned false
        // and nothing was allocated.
        return 1;
    }

    /// <summary>
    /// Handle of the module that defines ThisModule, used to resolve metadata tokens.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetMyModuleHandle()
    {
        return typeof(ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Turns a metadata method token into a native function pointer for a method in this module.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void* ResolveMethodHandle(void* methodToken)
    {
        // The token arrives in a pointer and is narrowed to int before lookup; the result is the
        // method's entry address.
        RuntimeMethodHandle handle = GetMyModuleHandle().ResolveMethodHandle((int) methodToken);
        return handle.GetFunctionPointer().ToPointer();
    }

    /// <summary>
    /// Releases one reference on the shared database and destroys it once the count is zero; it
    /// always returns Success.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode deinitNetworkProfileDatabase()
    {
        // The count is lowered only while above zero, so extra calls do not take it negative.
        if ((g_pVANetworkProfileDatabase != null) && (g_unVANetworkProfileDatabaseCount > 0))
        {
            g_unVANetworkProfileDatabaseCount--;
        }
        // Destruction also happens when the count was already 0 on entry; the global is then
        // nulled so later wrappers see no database.
        if ((g_pVANetworkProfileDatabase != null) && (g_unVANetworkProfileDatabaseCount == 0))
        {
            // Flag 1 makes the destructor free the block itself after freeing its lists.
            _Dtor_VANetworkProfileDatabase(g_pVANetworkProfileDatabase, 1);
            g_pVANetworkProfileDatabase = null;
        }
        return _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
    }

    /// <summary>
    /// Frees the two list buffers; when bit 0 of flags is set it also frees the block. The returned
    /// pointer is the same address and must not be used after a freeing call.
    /// </summary>
    internal unsafe static void* _Dtor_VANetworkProfileDatabase(VANetworkProfileDatabase* databasePointer, uint flags)
    {
        RemoveLists(databasePointer);
        // Only bit 0 matters: flags 1 or 3 free the block, 0 or 2 keep it.
        if ((flags & 1) != 0)
        {
            delete(databasePointer);
        }
        return databasePointer;
    }

    /// <summary>
    /// Wrapper pattern shared by every method down to deleteWWanProfile: forward to the m_ worker
    /// when a database exists, otherwise report Success without doing anything.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode setSizeofWiFiDatabase(int nSizeofWiFiDatabase)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_setSizeofWiFiDatabase(g_pVANetworkProfileDatabase, nSizeofWiFiDatabase);
        }
        else
        {
            // With no database a caller cannot tell this Success from a real one.
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// The path is handed to the worker unchanged when a database exists; with none, Success is
    /// returned and the path is not used.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode setPathofWiFiDatabase(sbyte* pcPathofWiFiDatabase)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_setPathofWiFiDatabase(g_pVANetworkProfileDatabase, pcPathofWiFiDatabase);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Forwards the record pointer to the worker; with no database nothing is added, yet Success is
    /// returned.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode addWiFiProfile(VAWirelessType* psWiFi)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_addWiFiProfile(g_pVANetworkProfileDatabase, psWiFi);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// With no database *pnNum is left unwritten, so callers should initialize it before the call.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode getWiFiProfileNum(uint* pnNum)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_getWiFiProfileNum(g_pVANetworkProfileDatabase, pnNum);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Forwards to the worker when a database exists; otherwise psWiFi is left untouched and
    /// Success is returned.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode queryWiFiProfile(VAWirelessType* psWiFi)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_queryWiFiProfile(g_pVANetworkProfileDatabase, psWiFi);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Index bounds are checked by the worker, not here.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode queryWiFiProfilebyIndex(VAWirelessType* psWiFi, uint unIndex)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_queryWiFiProfilebyIndex(g_pVANetworkProfileDatabase, psWiFi, unIndex);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Forwards to the worker, which looks the profile up by position first; with no database
    /// nothing is written.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode updateWiFiProfileConnectTime(VAWirelessType* psWiFi)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_updateWiFiProfileConnectTime(g_pVANetworkProfileDatabase, psWiFi);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Returns a record index, or -1 both when the profile is absent and when no database exists.
    /// </summary>
    internal unsafe static int queryWiFiProfilePosition(VAWirelessType* psWiFi)
    {
        int position;
        if (g_pVANetworkProfileDatabase != null)
        {
            position = m_queryWiFiProfilePosition(g_pVANetworkProfileDatabase, psWiFi);
        }
        else
        {
            // -1 is the "not found" value used by m_queryWiFiProfilePosition as well.
            position = -1;
        }
        return position;
    }

    /// <summary>
    /// Forwards to the worker, which swaps the profile with the one before it; with no database the
    /// order is unchanged and Success is returned.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode moveWiFiProfiletoPrevious(VAWirelessType* psWiFi)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_moveWiFiProfiletoPrevious(g_pVANetworkProfileDatabase, psWiFi);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Forwards to the worker, which swaps the profile with the one after it; with no database
    /// Success is returned.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode moveWiFiProfiletoNext(VAWirelessType* psWiFi)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_moveWiFiProfiletoNext(g_pVANetworkProfileDatabase, psWiFi);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Takes a position, not a record, and passes it through unchecked.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode moveWiFiProfile2Head(int nPos)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_moveWiFiProfile2Head(g_pVANetworkProfileDatabase, nPos);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Deletion, compaction and file rewrite all happen in the worker.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode deleteWiFiProfile(VAWirelessType* psWiFi)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_deleteWiFiProfile(g_pVANetworkProfileDatabase, psWiFi);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// The WWan limit check (1 to 20) is in the worker.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode setSizeofWWanDatabase(int nSizeofWWanDatabase)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_setSizeofWWanDatabase(g_pVANetworkProfileDatabase, nSizeofWWanDatabase);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Same pattern as setPathofWiFiDatabase, for the WWan list path.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode setPathofWWanDatabase(sbyte* pcPathofWWanDatabase)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_setPathofWWanDatabase(g_pVANetworkProfileDatabase, pcPathofWWanDatabase);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Same pattern as addWiFiProfile, for a WWan record.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode addWWanProfile(VAWWanType* psWWan)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_addWWanProfile(g_pVANetworkProfileDatabase, psWWan);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// With no database *pnNum is left as it was.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode getWWanProfileNum(uint* pnNum)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_getWWanProfileNum(g_pVANetworkProfileDatabase, pnNum);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// WWan lookup matches on the integer at offset 0x21 of the record, not on a string.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode queryWWanProfile(VAWWanType* psWWan)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_queryWWanProfile(g_pVANetworkProfileDatabase, psWWan);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Bounds are checked in m_queryWWanProfilebyIndex against the count reloaded from file.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode queryWWanProfilebyIndex(VAWWanType* psWWan, uint unIndex)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_queryWWanProfilebyIndex(g_pVANetworkProfileDatabase, psWWan, unIndex);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Updates the 15-byte field at 0x106 of the matching WWan record.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode updateWWanProfileConnectTime(VAWWanType* psWWan)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_updateWWanProfileConnectTime(g_pVANetworkProfileDatabase, psWWan);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Returns -1 when the record is absent or there is no database.
    /// </summary>
    internal unsafe static int queryWWanProfilePosition(VAWWanType* psWWan)
    {
        int position;
        if (g_pVANetworkProfileDatabase != null)
        {
            position = m_queryWWanProfilePosition(g_pVANetworkProfileDatabase, psWWan);
        }
        else
        {
            position = -1;
        }
        return position;
    }

    /// <summary>
    /// Swaps the matching WWan record with the previous one.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode moveWWanProfiletoPrevious(VAWWanType* psWWan)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_moveWWanProfiletoPrevious(g_pVANetworkProfileDatabase, psWWan);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Swaps the matching WWan record with the next one.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode moveWWanProfiletoNext(VAWWanType* psWWan)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_moveWWanProfiletoNext(g_pVANetworkProfileDatabase, psWWan);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Takes a position, which is passed through unchecked.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode moveWWanProfile2Head(int nPos)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_moveWWanProfile2Head(g_pVANetworkProfileDatabase, nPos);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Same pattern as deleteWiFiProfile, for the WWan list.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode deleteWWanProfile(VAWWanType* psWWan)
    {
        _tagEVANetProfileDatabaseReturnCode result;
        if (g_pVANetworkProfileDatabase != null)
        {
            result = m_deleteWWanProfile(g_pVANetworkProfileDatabase, psWWan);
        }
        else
        {
            result = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return result;
    }

    /// <summary>
    /// Frees the list buffers whose pointers are stored at offsets 8 and 0x8420 of the block,
    /// zeroing each slot so a second call skips it.
    /// </summary>
    internal unsafe static void RemoveLists(VANetworkProfileDatabase* databasePointer)
    {
        // A zero slot means nothing to free; the slot is zeroed after freeing so a repeat call
        // does not free it twice.
        if (*((int*) ((byte*) databasePointer + 8)) != 0)
        {
            delete((void*) *((int*) ((byte*) databasePointer + 8)));
            *((int*) ((byte*) databasePointer + 8)) = 0;
        }
        // Same rule for the second list pointer at 0x8420.
        if (*((int*) ((byte*) databasePointer + 0x8420)) != 0)
        {
            delete((void*) *((int*) ((byte*) databasePointer + 0x8420)));
            *((int*) ((byte*) databasePointer + 0x8420)) = 0;
        }
    }

    /// <summary>
    /// Stores the WiFi capacity at offset 4, accepting only 1 to 200.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_setSizeofWiFiDatabase(VANetworkProfileDatabase* databasePointer, int nSizeofWiFiDatabase)
    {
        _tagEVANetProfileDatabaseReturnCode code;
        // 0 or 201 yields UnknownParasError. At 200 records of 0xa9 bytes from offset 0x10, the
        // array ends at 0x10 + 200 × 169 = 0x8418.
        if ((nSizeofWiFiDatabase <= 0) || (nSizeofWiFiDatabase > 200))
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_UnknownParasError;
        }
        else
        {
            *((int*) ((byte*) databasePointer + 4)) = nSizeofWiFiDatabase;
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return code;
    }

    /// <summary>
    /// Reloads the list from file before reading the count, so the value reflects the file rather
    /// than older in-memory state.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_getWiFiProfileNum(VANetworkProfileDatabase* databasePointer, uint* pnNum)
    {
        // The count sits at offset 12 of the block; it is copied as an int into the caller's uint.
        ReadWiFiProfileList(databasePointer);
        *((int*) pnNum) = *((int*) ((byte*) databasePointer + 12));
        return _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
    }

    /// <summary>
    /// Copies the record at unIndex to psWiFi after reloading the list.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_queryWiFiProfilebyIndex(VANetworkProfileDatabase* databasePointer, VAWirelessType* psWiFi, uint unIndex)
    {
        ReadWiFiProfileList(databasePointer);
        _tagEVANetProfileDatabaseReturnCode code;
        // An empty list is reported before the index is checked, so index 0 on an empty list gives
        // DatabaseEmpty, not a range error.
        if (*((int*) ((byte*) databasePointer + 12)) == 0)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty;
        }
        else if (unIndex >= (uint) *((int*) ((byte*) databasePointer + 12)))
        {
            // The unsigned comparison means index 5 with 5 records is out of range; valid indices
            // are 0 to count − 1.
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_UnknownParasError;
        }
        else
        {
            // Records are 0xa9 bytes from offset 0x10; index 2 starts at 0x10 + 2 × 0xa9 = 0x162.
            CopyWiFiElement(databasePointer, psWiFi, (VAWirelessType*) ((byte*) databasePointer + 0x10 + (int) (unIndex * 0xa9)));
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return code;
    }

    /// <summary>
    /// Copies the caller's 15-byte field at 0x99 into the matching stored record, then rewrites the
    /// file and the log.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_updateWiFiProfileConnectTime(VANetworkProfileDatabase* databasePointer, VAWirelessType* psWiFi)
    {
        // The position lookup reloads the list, so the update applies to the file's contents.
        int position = m_queryWiFiProfilePosition(databasePointer, psWiFi);
        _tagEVANetProfileDatabaseReturnCode code;
        if (position == -1)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase;
        }
        else
        {
            // At most 15 bytes are copied; shorter values are zero-padded by strncpy.
            strncpy((sbyte*) ((byte*) databasePointer + 0x10 + (position * 0xa9) + 0x99), (sbyte*) ((byte*) psWiFi + 0x99), 15);
            WriteWiFiProfileList(databasePointer);
            WriteWiFiProfileLog(databasePointer);
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return code;
    }

    /// <summary>
    /// Linear search returning the first record whose 33-byte field at 0x21 equals the caller's, or
    /// -1.
    /// </summary>
    internal unsafe static int m_queryWiFiProfilePosition(VANetworkProfileDatabase* databasePointer, VAWirelessType* psWiFi)
    {
        ReadWiFiProfileList(databasePointer);
        int position = -1;
        // The bound is re-read from offset 12 each pass; nothing in the loop changes it.
        for (int index = 0; index < *((int*) ((byte*) databasePointer + 12)); index++)
        {
            // strncmp stops at the first terminator, so "abc" matches "abc" followed by any
            // padding; duplicates resolve to the lowest index.
            if (strncmp((sbyte*) ((byte*) databasePointer + 0x10 + (index * 0xa9) + 0x21), (sbyte*) ((byte*) psWiFi + 0x21), 0x21) == 0)
            {
                position = index;
                break;
            }
        }
        return position;
    }

    /// <summary>
    /// Swaps the matching record with the one before it and saves; the first record stays in place.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_moveWiFiProfiletoPrevious(VANetworkProfileDatabase* databasePointer, VAWirelessType* psWiFi)
    {
        ReadWiFiProfileList(databasePointer);
        _tagEVANetProfileDatabaseReturnCode code;
        if (*((int*) ((byte*) databasePointer + 12)) == 0)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty;
        }
        else
        {
            // This lookup reloads the list a second time before searching.
            int position = m_queryWiFiProfilePosition(databasePointer, psWiFi);
            if (position == -1)
            {
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase;
            }
            else if (position == 0)
            {
                // Already first: Success with no swap and no file write.
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
            }
            else
            {
                // Swapping with position − 1 moves the record one place toward the front; position
                // 3 becomes 2.
                SwapWiFiElement(databasePointer, position, position - 1);
                WriteWiFiProfileList(databasePointer);
                WriteWiFiProfileLog(databasePointer);
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
            }
        }
        return code;
    }

    /// <summary>
    /// Mirror of m_moveWiFiProfiletoPrevious toward the end of the list.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_moveWiFiProfiletoNext(VANetworkProfileDatabase* databasePointer, VAWirelessType* psWiFi)
    {
        ReadWiFiProfileList(databasePointer);
        _tagEVANetProfileDatabaseReturnCode code;
        if (*((int*) ((byte*) databasePointer + 12)) == 0)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty;
        }
        else
        {
            int position = m_queryWiFiProfilePosition(databasePointer, psWiFi);
            if (position == -1)
            {
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase;
            }
            else if (position == *((int*) ((byte*) databasePointer + 12)) - 1)
            {
                // Already last (position count − 1): Success with no change and no write.
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
            }
            else
            {
                // Position 2 of 5 becomes 3.
                SwapWiFiElement(databasePointer, position, position + 1);
                WriteWiFiProfileList(databasePointer);
                WriteWiFiProfileLog(databasePointer);
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
            }
        }
        return code;
    }

    /// <summary>
    /// Removes the matching record by moving it to the end through adjacent swaps, erasing the last
    /// slot and lowering the count.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_deleteWiFiProfile(VANetworkProfileDatabase* databasePointer, VAWirelessType* psWiFi)
    {
        ReadWiFiProfileList(databasePointer);
        _tagEVANetProfileDatabaseReturnCode code;
        if (*((int*) ((byte*) databasePointer + 12)) == 0)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty;
        }
        else
        {
            int position = m_queryWiFiProfilePosition(databasePointer, psWiFi);
            if (position == -1)
            {
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase;
            }
            else
            {
                // Example: with 4 records and position 1, swaps (1,2) and (2,3) keep the order of
                // the others and leave the target in slot 3.
                for (int index = position; index < *((int*) ((byte*) databasePointer + 12)) - 1; index++)
                {
                    SwapWiFiElement(databasePointer, index, index + 1);
                }
                // Erases the final slot, which now holds the target; the count is then lowered
                // from 4 to 3.
                EraseWiFiElement(databasePointer, *((int*) ((byte*) databasePointer + 12)) - 1);
                *((int*) ((byte*) databasePointer + 12)) = *((int*) ((byte*) databasePointer + 12)) - 1;
                // The file is rewritten with the smaller count, so the next reload sees the
                // deletion.
                WriteWiFiProfileList(databasePointer);
                WriteWiFiProfileLog(databasePointer);
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
            }
        }
        return code;
    }

    /// <summary>
    /// Copies the five known fields of a WiFi record; each destination field is zeroed first so
    /// shorter source strings leave no old bytes behind.
    /// </summary>
    internal unsafe static void CopyWiFiElement(VANetworkProfileDatabase* databasePointer, VAWirelessType* psDestWiFi, VAWirelessType* psSrcWiFi)
    {
        // Field sizes: 0x21 at offset 0, 15 at 0x99, 0x21 at 0x21 and 0x41 at 70; the int at 0x42
        // is copied whole below.
        memset(psDestWiFi, 0, 0x21);
        memset((byte*) psDestWiFi + 0x99, 0, 15);
        memset((byte*) psDestWiFi + 0x21, 0, 0x21);
        memset((byte*) psDestWiFi + 70, 0, 0x41);
        // strncpy stops at the source terminator and pads with zeros up to the field size.
        strncpy((sbyte*) psDestWiFi, (sbyte*) psSrcWiFi, 0x21);
        strncpy((sbyte*) ((byte*) psDestWiFi + 0x99), (sbyte*) ((byte*) psSrcWiFi + 0x99), 15);
        strncpy((sbyte*) ((byte*) psDestWiFi + 0x21), (sbyte*) ((byte*) psSrcWiFi + 0x21), 0x21);
        *((int*) ((byte*) psDestWiFi + 0x42)) = *((int*) ((byte*) psSrcWiFi + 0x42));
        strncpy((sbyte*) ((byte*) psDestWiFi + 70), (sbyte*) ((byte*) psSrcWiFi + 70), 0x41);
    }

    /// <summary>
    /// XORs five bytes of the 65-byte field at offset 70 with fixed values; applying it twice
    /// restores the original bytes, so it and UnscrambleWiFiKey undo each other.
    /// </summary>
    internal unsafe static void ScrambleWiFiKey(VANetworkProfileDatabase* databasePointer, VAWirelessType* psDestWiFi)
    {
        *((sbyte*) psDestWiFi + 70) = (sbyte) (*((sbyte*) psDestWiFi + 70) ^ 0x10011);
        *((sbyte*) psDestWiFi + 0x49) = (sbyte) (*((sbyte*) psDestWiFi + 0x49) ^ 0x100011);
        *((sbyte*) psDestWiFi + 0x4f) = (sbyte) (*((sbyte*) psDestWiFi + 0x4f) ^ 0x1000011);
        *((sbyte*) psDestWiFi + 90) = (sbyte) (*((sbyte*) psDestWiFi + 90) ^ 0x10000011);
        *((sbyte*) psDestWiFi + 0x7d) = (sbyte) (*((sbyte*) psDestWiFi + 0x7d) ^ 0x1011);
    }

    /// <summary>
    /// Applies the same XOR as ScrambleWiFiKey; because XOR is its own inverse, this restores bytes
    /// that ScrambleWiFiKey changed.
    /// </summary>
    internal unsafe static void UnscrambleWiFiKey(VANetworkProfileDatabase* databasePointer, VAWirelessType* psDestWiFi)
    {
        *((sbyte*) psDestWiFi + 70) = (sbyte) (*((sbyte*) psDestWiFi + 70) ^ 0x10011);
        *((sbyte*) psDestWiFi + 0x49) = (sbyte) (*((sbyte*) psDestWiFi + 0x49) ^ 0x100011);
        *((sbyte*) psDestWiFi + 0x4f) = (sbyte) (*((sbyte*) psDestWiFi + 0x4f) ^ 0x1000011);
        *((sbyte*) psDestWiFi + 90) = (sbyte) (*((sbyte*) psDestWiFi + 90) ^ 0x10000011);
        *((sbyte*) psDestWiFi + 0x7d) = (sbyte) (*((sbyte*) psDestWiFi + 0x7d) ^ 0x1011);
    }

    /// <summary>
    /// Saves the WiFi list to its file: the 4-byte count, then each record with its field at offset
    /// 70 scrambled.
    /// </summary>
    internal unsafe static void WriteWiFiProfileList(VANetworkProfileDatabase* databasePointer)
    {
        // Opening for writing replaces the file's contents; if opening fails the method returns
        // and the file is left as it was.
        _iobuf* file = OpenDatabaseFile(g_pcPathofWiFiDatabase, 'w');
        if (file == null)
        {
            // A failed open leaves the file unchanged and reports nothing to the caller.
            return;
        }
        VAWirelessType sWiFi;
        // The count comes first, so a list of 3 records gives a file of 4 + 3 × 169 = 511 bytes.
        fwrite((byte*) databasePointer + 12, 4, 1, file);
        for (int index = 0; index < *((int*) ((byte*) databasePointer + 12)); index++)
        {
            // Each record is copied into a local first, so scrambling never changes the in-memory
            // list.
            sWiFi = *((VAWirelessType*) ((byte*) databasePointer + 0x10 + (index * 0xa9)));
            // Only the copy written to disk is scrambled; the list in memory keeps the original
            // bytes.
            ScrambleWiFiKey(databasePointer, &sWiFi);
            // One 0xa9-byte record per write, in list order.
            fwrite(&sWiFi, 0xa9, 1, file);
        }
        fclose(file);
    }

    /// <summary>
    /// Stores the WWan capacity at offset 0x841c, accepting only 1 to 20.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_setSizeofWWanDatabase(VANetworkProfileDatabase* databasePointer, int nSizeofWWanDatabase)
    {
        _tagEVANetProfileDatabaseReturnCode code;
        // 0 or 21 yields UnknownParasError; 20 records take 20 × 0x115 = 5540 bytes from offset
        // 0x8428.
        if ((nSizeofWWanDatabase <= 0) || (nSizeofWWanDatabase > 20))
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_UnknownParasError;
        }
        else
        {
            *((int*) ((byte*) databasePointer + 0x841c)) = nSizeofWWanDatabase;
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return code;
    }

    /// <summary>
    /// Reloads the WWan list before reading its count from offset 0x8424.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_getWWanProfileNum(VANetworkProfileDatabase* databasePointer, uint* pnNum)
    {
        // The reload comes first, so the count matches the file.
        ReadWWanProfileList(databasePointer);
        *((int*) pnNum) = *((int*) ((byte*) databasePointer + 0x8424));
        return _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
    }

    /// <summary>
    /// Copies the WWan record whose integer at 0x21 matches the caller's into psWWan; an empty list
    /// yields NotExistInDatabase.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_queryWWanProfile(VANetworkProfileDatabase* databasePointer, VAWWanType* psWWan)
    {
        // The lookup reloads the list; there is no separate empty check here.
        int position = m_queryWWanProfilePosition(databasePointer, psWWan);
        _tagEVANetProfileDatabaseReturnCode code;
        if (position == -1)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase;
        }
        else
        {
            // WWan records are 0x115 bytes from 0x8428; position 1 starts at 0x853D.
            CopyWWanElement(databasePointer, psWWan, (VAWWanType*) ((byte*) databasePointer + 0x8428 + (position * 0x115)));
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return code;
    }

    /// <summary>
    /// Same rules as the WiFi version: empty reports DatabaseEmpty, then indices at or above the
    /// count report UnknownParasError.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_queryWWanProfilebyIndex(VANetworkProfileDatabase* databasePointer, VAWWanType* psWWan, uint unIndex)
    {
        ReadWWanProfileList(databasePointer);
        _tagEVANetProfileDatabaseReturnCode code;
        if (*((int*) ((byte*) databasePointer + 0x8424)) == 0)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty;
        }
        else if (unIndex >= (uint) *((int*) ((byte*) databasePointer + 0x8424)))
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_UnknownParasError;
        }
        else
        {
            // Index 0 reads from 0x8428 and index 2 from 0x8428 + 2 × 0x115.
            CopyWWanElement(databasePointer, psWWan, (VAWWanType*) ((byte*) databasePointer + 0x8428 + (int) (unIndex * 0x115)));
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return code;
    }

    /// <summary>
    /// Copies the caller's 15-byte field at 0x106 into the matching stored record, then rewrites
    /// the file and the log.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_updateWWanProfileConnectTime(VANetworkProfileDatabase* databasePointer, VAWWanType* psWWan)
    {
        int position = m_queryWWanProfilePosition(databasePointer, psWWan);
        _tagEVANetProfileDatabaseReturnCode code;
        if (position == -1)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase;
        }
        else
        {
            // At most 15 bytes are copied, zero-padded when the source is shorter.
            strncpy((sbyte*) ((byte*) databasePointer + 0x8428 + (position * 0x115) + 0x106), (sbyte*) ((byte*) psWWan + 0x106), 15);
            WriteWWanProfileList(databasePointer);
            WriteWWanProfileLog(databasePointer);
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
        }
        return code;
    }

    /// <summary>
    /// Linear search on the 4-byte integer at offset 0x21; returns the first equal record's index,
    /// or -1.
    /// </summary>
    internal unsafe static int m_queryWWanProfilePosition(VANetworkProfileDatabase* databasePointer, VAWWanType* psWWan)
    {
        ReadWWanProfileList(databasePointer);
        int position = -1;
        for (int index = 0; index < *((int*) ((byte*) databasePointer + 0x8424)); index++)
        {
            // An exact integer match is required, unlike the WiFi search, which compares strings.
            if (*((int*) ((byte*) databasePointer + 0x8428 + (index * 0x115) + 0x21)) == *((int*) ((byte*) psWWan + 0x21)))
            {
                position = index;
                break;
            }
        }
        return position;
    }

    /// <summary>
    /// Same flow as the WiFi move toward the front, using WWan offsets and swaps.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_moveWWanProfiletoPrevious(VANetworkProfileDatabase* databasePointer, VAWWanType* psWWan)
    {
        ReadWWanProfileList(databasePointer);
        _tagEVANetProfileDatabaseReturnCode code;
        if (*((int*) ((byte*) databasePointer + 0x8424)) == 0)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty;
        }
        else
        {
            int position = m_queryWWanProfilePosition(databasePointer, psWWan);
            if (position == -1)
            {
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase;
            }
            else if (position == 0)
            {
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
            }
            else
            {
                SwapWWanElement(databasePointer, position, position - 1);
                WriteWWanProfileList(databasePointer);
                WriteWWanProfileLog(databasePointer);
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
            }
        }
        return code;
    }

    /// <summary>
    /// Same flow as the WiFi move toward the end; the last record stays put and nothing is written
    /// for it.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_moveWWanProfiletoNext(VANetworkProfileDatabase* databasePointer, VAWWanType* psWWan)
    {
        ReadWWanProfileList(databasePointer);
        _tagEVANetProfileDatabaseReturnCode code;
        if (*((int*) ((byte*) databasePointer + 0x8424)) == 0)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty;
        }
        else
        {
            int position = m_queryWWanProfilePosition(databasePointer, psWWan);
            if (position == -1)
            {
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase;
            }
            else if (position == *((int*) ((byte*) databasePointer + 0x8424)) - 1)
            {
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
            }
            else
            {
                SwapWWanElement(databasePointer, position, position + 1);
                WriteWWanProfileList(databasePointer);
                WriteWWanProfileLog(databasePointer);
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
            }
        }
        return code;
    }

    /// <summary>
    /// Same removal scheme as m_deleteWiFiProfile, applied to the WWan array at 0x8428 and its
    /// count at 0x8424.
    /// </summary>
    internal unsafe static _tagEVANetProfileDatabaseReturnCode m_deleteWWanProfile(VANetworkProfileDatabase* databasePointer, VAWWanType* psWWan)
    {
        ReadWWanProfileList(databasePointer);
        _tagEVANetProfileDatabaseReturnCode code;
        if (*((int*) ((byte*) databasePointer + 0x8424)) == 0)
        {
            code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_DatabaseEmpty;
        }
        else
        {
            int position = m_queryWWanProfilePosition(databasePointer, psWWan);
            if (position == -1)
            {
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_NotExistInDatabase;
            }
            else
            {
                // Adjacent swaps move the target to the last slot; with 3 records and position 0,
                // swaps (0,1) and (1,2).
                for (int index = position; index < *((int*) ((byte*) databasePointer + 0x8424)) - 1; index++)
                {
                    SwapWWanElement(databasePointer, index, index + 1);
                }
                EraseWWanElement(databasePointer, *((int*) ((byte*) databasePointer + 0x8424)) - 1);
                *((int*) ((byte*) databasePointer + 0x8424)) = *((int*) ((byte*) databasePointer + 0x8424)) - 1;
                WriteWWanProfileList(databasePointer);
                WriteWWanProfileLog(databasePointer);
                code = _tagEVANetProfileDatabaseReturnCode.vaNetProfileDatabase_Success;
            }
        }
        return code;
    }

    /// <summary>
    /// Copies every field of a WWan record, zeroing each destination field first so shorter source
    /// strings leave no stale bytes.
    /// </summary>
    internal unsafe static void CopyWWanElement(VANetworkProfileDatabase* databasePointer, VAWWanType* psDestWWan, VAWWanType* psSrcWWan)
    {
        memset(psDestWWan, 0, 0x21);
        memset((byte*) psDestWWan + 0x106, 0, 15);
        memset((byte*) psDestWWan + 0x25, 0, 10);
        memset((byte*) psDestWWan + 0x2f, 0, 0x21);
        memset((byte*) psDestWWan + 80, 0, 30);
        memset((byte*) psDestWWan + 110, 0, 30);
        memset((byte*) psDestWWan + 140, 0, 30);
        memset((byte*) psDestWWan + 170, 0, 30);
        memset((byte*) psDestWWan + 200, 0, 30);
        memset((byte*) psDestWWan + 230, 0, 0x10);
        memset((byte*) psDestWWan + 0xf6, 0, 0x10);
        // The integer at 0x21, used as the lookup key, is copied directly; the rest are strncpy
        // copies bounded by each field's size.
        strncpy((sbyte*) psDestWWan, (sbyte*) psSrcWWan, 0x21);
        strncpy((sbyte*) ((byte*) psDestWWan + 0x106), (sbyte*) ((byte*) psSrcWWan + 0x106), 15);
        *((int*) ((byte*) psDestWWan + 0x21)) = *((int*) ((byte*) psSrcWWan + 0x21));
        strncpy((sbyte*) ((byte*) psDestWWan + 0x25), (sbyte*) ((byte*) psSrcWWan + 0x25), 10);
        strncpy((sbyte*) ((byte*) psDestWWan + 0x2f), (sbyte*) ((byte*) psSrcWWan + 0x2f), 0x21);
        strncpy((sbyte*) ((byte*) psDestWWan + 80), (sbyte*) ((byte*) psSrcWWan + 80), 30);
        strncpy((sbyte*) ((byte*) psDestWWan + 110), (sbyte*) ((byte*) psSrcWWan + 110), 30);
        strncpy((sbyte*) ((byte*) psDestWWan + 140), (sbyte*) ((byte*) psSrcWWan + 140), 30);
        strncpy((sbyte*) ((byte*) psDestWWan + 170), (sbyte*) ((byte*) psSrcWWan + 170), 30);
        strncpy((sbyte*) ((byte*) psDestWWan + 200), (sbyte*) ((byte*) psSrcWWan + 200), 30);
        strncpy((sbyte*) ((byte*) psDestWWan + 230), (sbyte*) ((byte*) psSrcWWan + 230), 0x10);
        strncpy((sbyte*) ((byte*) psDestWWan + 0xf6), (sbyte*) ((byte*) psSrcWWan + 0xf6), 0x10);
    }

    /// <summary>
    /// Saves the WWan list: the 4-byte count followed by all records in one write, with no
    /// scrambling.
    /// </summary>
    internal unsafe static void WriteWWanProfileList(VANetworkProfileDatabase* databasePointer)
    {
        _iobuf* file = OpenDatabaseFile(g_pcPathofWWanDatabase, 'w');
        if (file == null)
        {
            return;
        }
        // The count is written first; a failed open returns before anything is written.
        fwrite((byte*) databasePointer + 0x8424, 4, 1, file);
        // Writes count × 0x115 bytes; 2 records give 4 + 554 = 558 bytes in the file.
        fwrite((byte*) databasePointer + 0x8428, 0x115, (uint) *((int*) ((byte*) databasePointer + 0x8424)), file);
        fclose(file);
    }
}
