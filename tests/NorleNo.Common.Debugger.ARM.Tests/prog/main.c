/* Test program for the Cortex-M0 stand-in chip (qemu-system-arm -M microbit): the vector table
   at address 0, the reset handler, and main, which counts in a loop through count.c. */

extern unsigned int __bss_start;
extern unsigned int __bss_end;
extern unsigned int __stack_top;

int add_step(int total, int step);

/* Running total, kept in RAM. */
volatile int g_total;

int main(void)
{
    int i;
    for (i = 0; ; i++)
    {
        g_total = add_step(g_total, i);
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

/* Initial stack pointer and reset handler. */
__attribute__((section(".vectors"), used))
void *const g_vectors[2] =
{
    &__stack_top,
    (void *)Reset_Handler
};
