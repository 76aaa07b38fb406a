/* Stand-in for KERNEL32.dll's EncodePointer and DecodePointer, the only KERNEL32 functions that
   Module1 calls. Built by Codec.csproj into KERNEL32.dll. */
#include <stdint.h>
#include <sys/random.h>

static uintptr_t secret;

/* Picked once per process; odd, so an encoded null is not null. */
__attribute__((constructor)) static void pick_secret(void)
{
    if (getrandom(&secret, sizeof secret, 0) != sizeof secret)
        secret = (uintptr_t)&secret;
    secret |= 1;
}

void *EncodePointer(void *pointer)
{
    return (void *)((uintptr_t)pointer ^ secret);
}

void *DecodePointer(void *pointer)
{
    return (void *)((uintptr_t)pointer ^ secret);
}
