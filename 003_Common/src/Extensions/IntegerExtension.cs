/*
 * Clamps an int into Min..Max inclusive, checking Min first; for example, 15 with range 0..10
 * returns 10.
 */
namespace Common.Extensions
{
    public static class IntegerExtension
    {
        public static int Clamp(this int value, int Min, int Max)
        {
            if (value < Min)
            {
                return Min;
            }
            if (value > Max)
            {
                return Max;
            }
            return value;
        }
    }
}
