/*
 * Tests Module1's low-level helpers by laying out native values by hand in stack or allocated
 * memory and reading back the words the helpers write or return.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

public unsafe class HelperTests
{
    /// <summary>
    /// Static because Destroy runs through a function pointer; the destruction test clears it
    /// first.
    /// </summary>
    private static readonly List<int> destroyed = new List<int>();

    private static void Destroy(void* element)
    {
        destroyed.Add(*(int*)element);
    }

    [Fact]
    public void String_is_read_in_place_below_capacity_16_else_from_the_heap()
    {
        // A 24-byte string value: the capacity sits at offset 20, and word 0 holds the characters
        // in place up to capacity 15, or a heap pointer from 16.
        byte* value = stackalloc byte[24];
        *(int*)(value + 20) = 15;
        Assert.False(Module1.UsesHeapBuffer((std._String_val*)value));
        Assert.Equal((IntPtr)value, (IntPtr)Module1.GetStringPointer((std._String_val*)value));

        sbyte* characters = Module1.AllocateChars(null, 17);
        *(int*)value = (int)characters;
        *(int*)(value + 20) = 16;
        Assert.True(Module1.UsesHeapBuffer((std._String_val*)value));
        Assert.Equal((IntPtr)characters, (IntPtr)Module1.GetStringPointer((std._String_val*)value));
    }

    [Fact]
    public void Allocation_gives_null_for_nothing_and_aligns_large_blocks()
    {
        Assert.True(Module1.Allocate(0) == null);
        Assert.True(Module1.AllocateChars(null, 0) == null);
        // Small blocks are non-null and below 2^32, which the 32-bit address slots in the JPEG
        // tests rely on.
        Assert.True((ulong)Module1.Allocate(100) is > 0 and < 1uL << 32);

        foreach (ulong large in new[] { (ulong)Module1.Allocate(4096), (ulong)Module1.AllocateChars(null, 5000) })
        {
            Assert.Equal(0uL, large % 32);
            // The word before a large block holds the underlying block's address; the aligned
            // start lies 4 to 35 bytes past it, room for that word plus up to 31 bytes to reach a
            // multiple of 32.
            ulong block = *(uint*)(large - 4);
            Assert.InRange(large - block, 4uL, 35uL);
        }
    }

    [Fact]
    public void Empty_exception_ptr_copies_as_empty()
    {
        // An exception_ptr is two pointer-sized words; copying an empty one must replace 1 and 2
        // with zeros and return the destination.
        IntPtr* empty = stackalloc IntPtr[2] { IntPtr.Zero, IntPtr.Zero };
        IntPtr* copy = stackalloc IntPtr[2] { 1, 2 };
        Assert.True(Module1.CopyExceptionPtr((std.exception_ptr*)copy, (std.exception_ptr*)empty) == copy);
        Assert.Equal(IntPtr.Zero, copy[0] | copy[1]);
        Module1.DestroyExceptionPtr((std.exception_ptr*)copy);
        Assert.Equal(IntPtr.Zero, copy[0] | copy[1]);
    }

    [Fact]
    public void Native_guid_is_read_field_by_field()
    {
        var expected = Guid.NewGuid();
        byte* native = (byte*)Module1.Allocate(16);
        // ToByteArray writes the fields in native order, the first three little-endian, so reading
        // them back must rebuild the same Guid.
        expected.ToByteArray().CopyTo(new Span<byte>(native, 16));
        Assert.Equal(expected, Module1.ToGuid((_GUID*)native));
    }

    [Fact]
    public void MinOf_and_MaxOf_point_at_an_input_and_give_the_left_on_a_tie()
    {
        uint three = 3, five = 5, otherThree = 3;
        // Compared as addresses: on a tie, both MinOf and MaxOf return the left pointer.
        Assert.True(Module1.MinOf(&five, &three) == &three);
        Assert.True(Module1.MaxOf(&three, &five) == &five);
        Assert.True(Module1.MinOf(&three, &otherThree) == &three);
        Assert.True(Module1.MaxOf(&three, &otherThree) == &three);
    }

    [Fact]
    public void Size_limits()
    {
        Assert.Equal(2147483647u, Module1.MaxStringSize(null));
        Assert.Equal(uint.MaxValue, Module1.MaxAllocationSize(null));
        Assert.Equal(int.MaxValue, Module1.MaxInt32());
    }

    [Fact]
    public void Container_links_write_first_words()
    {
        int container = 7, other = 9;
        Assert.True(Module1.AssignContainerBase12((std._Container_base12*)&container, (std._Container_base12*)&other) == (std._Container_base12*)&container);
        Assert.Equal(0, container);

        int iterator = 1, parent = 42;
        // A null container leaves the iterator's first word as it was.
        Module1.AdoptContainer((std._Iterator_base12*)&iterator, null);
        Assert.Equal(1, iterator);
        Module1.AdoptContainer((std._Iterator_base12*)&iterator, (std._Container_base12*)&parent);
        Assert.Equal(42, iterator);

        int source = 5, target = 0;
        Module1.ConstructPointer(null, (sbyte**)&target, (sbyte**)&source);
        Assert.Equal(5, target);
    }

    [Fact]
    public void Array_elements_are_destroyed_last_first()
    {
        int* elements = stackalloc int[] { 1, 2, 3 };
        destroyed.Clear();
        Module1.__ehvec_dtor(elements, 4u, 3, &Destroy);
        Assert.Equal(new[] { 3, 2, 1 }, destroyed);
    }

    [Fact]
    public void Method_token_resolves_to_a_callable_entry_point()
    {
        // The token of MaxInt32 goes in as if it were a function pointer and must come back as an
        // entry point that returns int.MaxValue.
        int token = typeof(Module1).GetMethod("MaxInt32", BindingFlags.Static | BindingFlags.NonPublic).MetadataToken;
        delegate*<void*> entry = Module1.ResolveMethodPointer((delegate*<void*>)token);
        Assert.Equal(int.MaxValue, ((delegate*<int>)entry)());
    }
}
