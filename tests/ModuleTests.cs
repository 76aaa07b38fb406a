/*
 * Tests the module's process-wide state: load, the lock, the DllMain reason check and the exit
 * lists. DeclarationOrderer sorts test cases by method metadata token. Tests that need an empty
 * app-domain list swap one in through WithOwnAppDomainList, and the exit functions record their
 * calls as letters in calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

public class DeclarationOrderer : ITestCaseOrderer
{
    public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
    {
        // OrderBy is stable, so the rows of one Theory, which share a method token, keep their
        // order.
        return testCases.OrderBy(testCase => testCase.TestMethod.Method.ToRuntimeMethod().MetadataToken);
    }
}

// The module's global state: these run one after another, in the order written, unload last.
[Collection("Module1")]
[TestCaseOrderer("DeclarationOrderer", "Codec.Tests")]
public unsafe class ModuleTests
{
    /// <summary>
    /// Every test that reads it clears it first.
    /// </summary>
    private static readonly StringBuilder calls = new StringBuilder();

    private static void First() => calls.Append('F');
    private static void Middle() => calls.Append('M');
    private static void Last() => calls.Append('L');
    private static void Throw() => throw new InvalidOperationException("exit function");

    /// <summary>
    /// Passes the addresses of the list's size, end and begin so _atexit_helper can change them in
    /// place; the tests expect 0 on success and -1 when refused.
    /// </summary>
    private static int RegisterAppDomain(delegate*<void> func)
    {
        fixed (uint* size = &Module1.__exit_list_size_app_domain)
        fixed (delegate*<void>** end = &Module1.__onexitend_app_domain, begin = &Module1.__onexitbegin_app_domain)
        {
            return Module1._atexit_helper(func, size, end, begin);
        }
    }

    private static int RegisterProcess(delegate*<void> func)
    {
        fixed (uint* size = &Module1.__exit_list_size_m)
        fixed (delegate*<void>** end = &Module1.__onexitend_m, begin = &Module1.__onexitbegin_m)
        {
            return Module1._atexit_helper(func, size, end, begin);
        }
    }

    // Runs body on a fresh app-domain exit list, then puts the module's own list back.
    private static void WithOwnAppDomainList(Action body)
    {
        // _initatexit_app_domain overwrites these words, so they are saved first and restored in
        // finally, even after a failed assertion.
        delegate*<void>* begin = Module1.__onexitbegin_app_domain, end = Module1.__onexitend_app_domain;
        uint size = Module1.__exit_list_size_app_domain;
        Module1._initatexit_app_domain();
        try
        {
            body();
        }
        finally
        {
            Module1.__onexitbegin_app_domain = begin;
            Module1.__onexitend_app_domain = end;
            Module1.__exit_list_size_app_domain = size;
        }
    }

    [Fact]
    public void First_use_loads_the_module()
    {
        // The static constructor has run by now, so both exit lists exist but are empty, with
        // begin equal to end.
        Assert.Equal(1, Module1.isModuleLoaded);
        Assert.Equal(1, Module1.loadedDomainCount);
        Assert.True(Module1.__onexitbegin_app_domain != null && Module1.__onexitbegin_app_domain == Module1.__onexitend_app_domain);
        Assert.True(Module1.__onexitbegin_m != null && Module1.__onexitbegin_m == Module1.__onexitend_m);
        Assert.True(Module1.nativeRuntimeStarted);
        Assert.True(Module1.LockExists());
    }

    [Fact]
    public void Lock_stays_while_the_module_holds_references()
    {
        // One acquire and one release leave the module's own reference, so the lock still exists.
        Assert.True(Module1.AcquireLockReference());
        Assert.True(Module1.TryEnterLock());
        Assert.True(Module1.TryExitLock());
        Module1.ReleaseLockReference();
        Assert.True(Module1.LockExists());
    }

    [Theory]
    [InlineData(0u, false)]
    [InlineData(1u, false)]
    [InlineData(uint.MaxValue, true)]
    public void Managed_code_is_unsafe_while_DllMain_attaches_or_detaches(uint reason, bool safe)
    {
        uint saved = Module1.__scrt_native_dllmain_reason;
        // Restored in finally so that a failed assertion leaves later tests the real reason.
        Module1.__scrt_native_dllmain_reason = reason;
        try
        {
            Assert.Equal(safe, Module1.__scrt_is_safe_for_managed_code());
        }
        finally
        {
            Module1.__scrt_native_dllmain_reason = saved;
        }
    }

    [Fact]
    public void Exit_list_keeps_every_function_as_it_grows()
    {
        Assert.Equal(-1, RegisterAppDomain(null));
        WithOwnAppDomainList(() =>
        {
            Assert.Equal(0, RegisterAppDomain(&First));
            // Enough registrations to make the list grow; the call order L, 38 M, F shows none was
            // lost and all ran newest first.
            for (int i = 0; i < 38; i++)
            {
                Assert.Equal(0, RegisterAppDomain(&Middle));
            }
            Assert.Equal(0, RegisterAppDomain(&Last));
            calls.Clear();
            Module1.InvokeAppExitCallback();
            Assert.Equal("L" + new string('M', 38) + "F", calls.ToString());
        });
    }

    [Fact]
    public void Failing_cleanup_keeps_the_load_error_and_its_own()
    {
        var loadError = new InvalidOperationException("load");
        WithOwnAppDomainList(() =>
        {
            RegisterAppDomain(&Throw);
            // Raised first so that Cleanup's drop in the count lands back on 1.
            System.Threading.Interlocked.Increment(ref Module1.loadedDomainCount);
            // The load error becomes InnerException, and Throw's exception becomes
            // NestedException.
            var error = Assert.Throws<CrtImplementationDetails.ModuleLoadExceptionHandlerException>(() => Module1.Cleanup(null, loadError));
            Assert.Same(loadError, error.InnerException);
            Assert.Equal("exit function", error.NestedException.Message);
            Assert.Equal(1, Module1.loadedDomainCount);
        });
    }

    [Fact]
    public void Unload_runs_the_exit_lists_newest_first_and_once()
    {
        RegisterAppDomain(&First);
        RegisterAppDomain(&Last);
        RegisterProcess(&Middle);
        RegisterProcess(&First);
        // With the count raised, unloading runs only the app-domain list, L then F, and leaves the
        // native runtime started; the repeated call adds nothing.
        System.Threading.Interlocked.Increment(ref Module1.loadedDomainCount);
        calls.Clear();

        Module1.DomainUnload(null, EventArgs.Empty);
        Module1.DomainUnload(null, EventArgs.Empty);
        Assert.Equal("LF", calls.ToString());
        Assert.True(Module1.nativeRuntimeStarted);

        // Now the last domain unloads: it runs the process list, F then M, stops the native
        // runtime, removes the lock and leaves registration refused.
        Module1.ResetUninitialized();
        Module1.DomainUnload(null, EventArgs.Empty);
        Assert.Equal("LFFM", calls.ToString());
        Assert.Equal(0, Module1.loadedDomainCount);
        Assert.False(Module1.nativeRuntimeStarted);
        Assert.False(Module1.LockExists());
        Assert.Equal(-1, RegisterAppDomain(&First));
    }
}
