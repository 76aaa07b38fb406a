using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

public unsafe class HelperTests
{
    private static readonly List<int> destroyed = new List<int>();

    private static void Destroy(void* element)
    {
        destroyed.Add(*(int*)element);
    }

    [Fact]
    public void Short_string_is_read_in_place()
    {
        byte* value = stackalloc byte[24];
        *(int*)(value + 20) = 15;
        Assert.False(Module1.UsesHeapBuffer((std.dd*)value));
        Assert.Equal((IntPtr)value, (IntPtr)Module1.GetStringPointer((std.dd*)value));

        *(int*)(value + 20) = 16;
        Assert.True(Module1.UsesHeapBuffer((std.dd*)value));
    }

    [Fact]
    public void MinOf_and_MaxOf_point_at_an_input_and_give_the_left_on_a_tie()
    {
        uint three = 3, five = 5, otherThree = 3;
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
        int token = typeof(Module1).GetMethod("MaxInt32", BindingFlags.Static | BindingFlags.NonPublic).MetadataToken;
        delegate*<void*> entry = Module1.ResolveMethodPointer((delegate*<void*>)token);
        Assert.Equal(int.MaxValue, ((delegate*<int>)entry)());
    }
}
