/* Stand-in for the Visual C++ runtime (msvcrt), with only the functions that Module1 calls:
   operator new, _invalid_parameter_noinfo_noreturn, _cexit and the exception_ptr copy and
   release. Built by Codec.csproj into libmsvcrt.so. */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/mman.h>

#define REGION_SIZE ((size_t)64 << 20)
#define LOW_LIMIT ((uintptr_t)1 << 32)

typedef struct
{
    void *object;
    long *count;
} exception_ptr;

static pthread_mutex_t region_lock = PTHREAD_MUTEX_INITIALIZER;
static char *region;
static size_t region_used;

/* Module1 keeps native addresses in 32-bit words, so the region must lie below 4 GB. */
static char *map_low_region(void)
{
    for (uintptr_t place = (uintptr_t)1 << 28; place + REGION_SIZE <= LOW_LIMIT; place += REGION_SIZE)
    {
        void *block = mmap((void *)place, REGION_SIZE, PROT_READ | PROT_WRITE,
                           MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
        if (block == (void *)place)
            return block;
        if (block != MAP_FAILED)
            munmap(block, REGION_SIZE);
    }
    return NULL;
}

/* Pieces are 16-byte aligned and never freed; a 0-byte request still gets a piece of its own. */
void *new(uint32_t size)
{
    size_t piece = ((size_t)size + 15u) & ~(size_t)15u;
    char *result = NULL;
    if (piece == 0)
        piece = 16;
    pthread_mutex_lock(&region_lock);
    if (region == NULL)
        region = map_low_region();
    if (region != NULL && piece <= REGION_SIZE - region_used)
    {
        result = region + region_used;
        region_used += piece;
    }
    pthread_mutex_unlock(&region_lock);
    return result;
}

void _invalid_parameter_noinfo_noreturn(void)
{
    fputs("_invalid_parameter_noinfo_noreturn: invalid parameter\n", stderr);
    abort();
}

/* The C runtime's exit work, without ending the process. */
void _cexit(void)
{
    fflush(NULL);
}

void __ExceptionPtrCopy(exception_ptr *destination, const exception_ptr *source)
{
    *destination = *source;
    if (destination->count != NULL)
        __atomic_add_fetch(destination->count, 1, __ATOMIC_SEQ_CST);
}

void __ExceptionPtrDestroy(exception_ptr *pointer)
{
    if (pointer->count != NULL && __atomic_sub_fetch(pointer->count, 1, __ATOMIC_SEQ_CST) == 0)
    {
        free(pointer->object);
        free(pointer->count);
    }
}
