/*
 * Interface of a random number source with integer and double results.
 */
namespace NorleNo.Common.Base
{
    public interface ICyRandom
    {
        int Next();
        int Next(int max);
        int Next(int min, int max);
        double NextDouble();
    }
}
