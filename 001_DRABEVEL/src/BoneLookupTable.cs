/*
 * Static map from 24 integer keys (99 to 122) to integer values; generateLookupTable fills it and
 * getValue reads it.
 */
using Microsoft.Kinect;

namespace DRABEVEL
{
    class BoneLookupTable
    {
        private static System.Collections.Hashtable table;
        /// <summary>
        /// Must run before getValue. Calling it again replaces the whole table, so repeated calls
        /// never hit a duplicate-key exception.
        /// </summary>
        public static void generateLookupTable()
        {
            table = new System.Collections.Hashtable();
            table.Add(99, 3);
            table.Add(100, 2);
            table.Add(101, 20);
            table.Add(102, 1);
            table.Add(103, 8);
            table.Add(104, 4);
            table.Add(105, 16);
            table.Add(106, 12);
            table.Add(107, 9);
            table.Add(108, 10);
            table.Add(109, 11);
            table.Add(110, 23);
            table.Add(111, 24);
            table.Add(112, 5);
            table.Add(113, 6);
            table.Add(114, 7);
            table.Add(115, 21);
            table.Add(116, 22);
            table.Add(117, 17);
            table.Add(118, 18);
            table.Add(119, 19);
            table.Add(120, 13);
            table.Add(121, 14);
            table.Add(122, 15);
        }

        /// <summary>
        /// Returns 0 when the key is absent, because unboxing the null entry to int throws, and
        /// also before the table is built. No stored value is 0, so 0 always means not found.
        /// </summary>
        public static int getValue(int key)
        {
            try
            {
                int value = (int)table[key];
                return value;
            }
            catch
            {
                return 0;
            }
        }
    }
}
