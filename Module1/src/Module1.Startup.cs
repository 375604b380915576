/*
 * Runs the module's load sequence from the static constructor, around a LanguageSupport value that
 * is created before Initialize and destroyed after it. It holds the flags, counters and exit-list
 * fields that the sequence reads and sets. InitializeModule registers the unload handler, and the
 * init context is a GC handle kept from SetInitContextCommon until ClearInitContextCommon frees
 * it.
 */
using CrtImplementationDetails;
using System;
using System.Runtime.InteropServices;

// The C++ runtime's members that the module's start and unload use. This build is managed only:
// there is no native start-up, no per-process part and no exit list to run.
internal partial class Module1
{
    internal static uint __native_dllmain_reason = uint.MaxValue;

    internal static uint __native_vcclrit_reason = uint.MaxValue;

    internal static __enative_startup_state __native_startup_state;

    internal static bool s_initializedPerProcess;

    internal static bool s_initializedNative;

    internal static bool s_nativeStartedHere;

    internal static bool s_domainEntered;

    internal static int s_domainCount;

    internal static unsafe delegate*<void>* __onexitbegin_m;

    internal static unsafe delegate*<void>* __onexitend_m;

    internal static uint __exit_list_size_m;

    internal static readonly object s_lockObject = new object();

    // The module's start: the load sequence of a C++/CLI module.
    unsafe static Module1()
    {
        LanguageSupport languageSupport;
        CreateLanguageSupport(&languageSupport);
        // The finally destroys the LanguageSupport even when Initialize throws.
        try
        {
            Initialize(&languageSupport);
        }
        finally
        {
            DestroyLanguageSupport(&languageSupport);
        }
    }

    internal unsafe static void InitializeModule(LanguageSupport* supp)
    {
        // The order is fixed: s_domainEntered is set only after the default domain is initialized,
        // and s_appDomainInitialized only after the unload handler is registered.
        InitializeDefaultAppDomain(supp);
        s_domainEntered = true;
        RegisterUnloadHandler(supp);
        s_appDomainInitialized = 1;
    }

    internal static void DoInitializeDefaultAppDomain()
    {
        s_isDefaultDomain = true;
    }

    internal unsafe static void UninitializeDefaultDomain()
    {
        UninitializeDefaultDomainCallback(null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasPerProcess()
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasNative()
    {
        return false;
    }

    internal static object GetLockObject()
    {
        return s_lockObject;
    }

    internal unsafe static void SetInitContextCommon(object value)
    {
        // A normal GC handle keeps value alive while only its raw pointer is stored;
        // ClearInitContextCommon has to free it.
        s_initContext = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    internal unsafe static void ClearInitContextCommon()
    {
        // The null check turns a second clear into a no-op.
        if (s_initContext != null)
        {
            GCHandle.FromIntPtr(new IntPtr(s_initContext)).Free();
            s_initContext = null;
        }
    }

    internal static void _app_exit_callback()
    {
    }

    internal static void _exit_callback()
    {
    }
}
