/*
 * Checks that the gcroot at the start of a LanguageSupport keeps a string and that
 * DestroyLanguageSupport zeroes it.
 */
using System;
using Xunit;

public unsafe class LoaderStateTests
{
    [Fact]
    public void Error_message_slot_keeps_its_message()
    {
        CrtImplementationDetails.LanguageSupport support = default;
        Module1.ConstructLanguageSupport(&support);
        Module1.SetHandleString((gcroot*)&support, "The C++ module failed to load.\n");
        Assert.Equal("The C++ module failed to load.\n", Module1.GetHandleString((gcroot*)&support));
        Module1.DestroyLanguageSupport(&support);
        Assert.Equal(IntPtr.Zero, *(IntPtr*)&support);
    }
}
