/* The automation example's program; the plug-in rewrites this first line. */

extern unsigned int __bss_start;
extern unsigned int __bss_end;
extern unsigned int __stack_top;

volatile int g_total;

int main(void)
{
    int i;
    for (i = 0; ; i++)
    {
        g_total += i;
    }
    return 0;
}

void Reset_Handler(void)
{
    unsigned int *p;
    for (p = &__bss_start; p < &__bss_end; p++)
    {
        *p = 0;
    }
    main();
}

__attribute__((section(".vectors"), used))
void *const g_vectors[2] =
{
    &__stack_top,
    (void *)Reset_Handler
};
