using System;
using Xunit;

[Collection("Module1")]
public unsafe class LoaderStateTests
{
    [Fact]
    public void Error_message_slot_keeps_its_message()
    {
        c.LanguageSupport support = default;
        Module1.ConstructLanguageSupport(&support);
        Module1.SetHandleString((gn*)&support, "The C++ module failed to load.\n");
        Assert.Equal("The C++ module failed to load.\n", Module1.GetHandleString((gn*)&support));
        Module1.DestroyLanguageSupport(&support);
        Assert.Equal(IntPtr.Zero, *(IntPtr*)&support);
    }

    [Fact]
    public void Lock_lives_while_it_has_references()
    {
        Assert.False(Module1.TryEnterLock());
        Assert.True(Module1.AcquireLockReference());
        Module1.AddLockReference();
        Assert.True(Module1.TryEnterLock());
        Assert.True(Module1.TryExitLock());

        Module1.RemoveLockReference();
        Assert.True(Module1.LockExists());
        Module1.ReleaseLockReference();
        Assert.False(Module1.LockExists());
        Assert.False(Module1.TryExitLock());
        Assert.True(Module1.lockHandle == null);
    }

    [Theory]
    [InlineData(0u, false)]
    [InlineData(1u, false)]
    [InlineData(uint.MaxValue, true)]
    public void Managed_code_is_unsafe_while_DllMain_attaches_or_detaches(uint reason, bool safe)
    {
        uint saved = Module1.__scrt_native_dllmain_reason;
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
}
