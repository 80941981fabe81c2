/* Test program for the Cortex-M0 stand-in chip: the function main calls. */

int add_step(int total, int step)
{
    int sum;
    sum = total + step;
    return sum;
}

/* A struct the debugger's tests watch. */
struct point
{
    int x;
    int y;
};

const struct point g_origin = { 7, -3 };
